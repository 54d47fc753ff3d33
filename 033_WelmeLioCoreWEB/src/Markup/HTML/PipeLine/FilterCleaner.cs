/*
 * Sits in an HTML processing chain and passes parser events on to an inner processor, either the
 * one given or a ProcessorRelay over several. With RemoveComments set, comments and directives are
 * dropped. With RemoveEmpty set, open tags and non-blank text are held on a stack of TagEntry
 * records instead of being forwarded, and each record counts the content tags and non-whitespace
 * characters that arrive after it. A close tag whose matching entry stayed empty removes that
 * entry, so the empty element never reaches the output; otherwise the whole stack is dispersed to
 * the inner processor before the close tag. OnBegin must run first, since it creates the stack.
 */
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using System.Collections.Generic;
using System.Text.RegularExpressions;
namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
	public class FilterCleaner : IHTMLProcessor
	{
		/// <summary>
		/// Buffered element plus the content seen after it was pushed; counters are raised on every
		/// entry already on the stack, so an outer tag accumulates content from all its
		/// descendants.
		/// </summary>
		private class TagEntry : IElementWrapper
		{
			private readonly HTMLElement						_htmlElement;
			private int											_intElementCount;
			private int											_intTextLength;

			public TagEntry								( HTMLElement htmlElement )
			{
				_htmlElement = htmlElement;
			}
			public HTMLElement Element
			{
				get => _htmlElement;
			}
			public int ElementCount
			{
				get => _intElementCount;
				set => _intElementCount = value;
			}
			public int TextSize
			{
				get => _intTextLength;
				set => _intTextLength = value;
			}
			/// <summary>
			/// True only when no content tag and no non-whitespace text arrived after this entry;
			/// whitespace-only text never counts.
			/// </summary>
			public bool ContentEmpty				()
			{
				return ((_intElementCount == 0) && (_intTextLength == 0));
			}
		}

		private readonly IHTMLProcessor					_htmlProcessor;
		private StackOutput<TagEntry>						_stkTags;
		private HTMLTextDecoder							_textDecoder;
		private bool										_bRemoveEmpty;
		private bool										_bRemoveComments;

		public FilterCleaner						( IHTMLProcessor htmlProcessor )
		{
			_htmlProcessor = htmlProcessor;
		}
		public FilterCleaner						( IEnumerable<IHTMLProcessor> enumProcessors )
		{
			_htmlProcessor = new ProcessorRelay(enumProcessors);
		}
		public bool RemoveEmpty {
			get { return _bRemoveEmpty; }
			set { _bRemoveEmpty = value; }
		}
		public bool RemoveComments {
			get { return _bRemoveComments; }
			set { _bRemoveComments = value; }
		}
		public void OnBegin						( IHTMLParser htmlParser )
		{
			_stkTags = null;
			// The stack exists only in RemoveEmpty mode and is rebuilt for each parse, so entries
			// from a previous document are not carried over.
			if (_bRemoveEmpty) _stkTags = new StackOutput<TagEntry>(true);
			_htmlProcessor.OnBegin(htmlParser);
		}
		public void OnEnd						( IHTMLParser htmlParser )
		{
			if (_bRemoveEmpty)
			{
				//	Оставшиеся теги не прошли проверку на наполняемость.
				//	Дезагрегируем все оставшиеся теги.
				foreach (TagEntry tagEntry in _stkTags)
				{
					// Entries that were never closed still reach the inner processor here, so text
					// buffered after them is not lost.
					HTMLParser.DisperseElement(htmlParser, tagEntry.Element, _htmlProcessor);
				}
				_stkTags.Clear();
				_stkTags = null;
			}
			_htmlProcessor.OnEnd(htmlParser);
		}
		public void OnOpenTag					( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
		{
			if (_bRemoveEmpty)
			{
				//	Сохраняем элемент в стеке. В стеке собираем информацию о размере контента.
				Stack_Add(elementOpen);
				// Checked after the push, so a content tag counts toward itself too: for
				// <p><img></p>, p and img both get ElementCount 1, and the close of p flushes p
				// and img before forwarding </p>.
				if (TagIsContent(elementOpen))
				{
					//	Учитываем в стеке информацио о наполнении тега, в середине которого находится.
					Stack_IncElementCount();
				}
			}
			else
			{
				_htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
			}
		}
		public void OnTextBlock					( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if (_bRemoveEmpty)
			{
				// Only the length of the decoded, whitespace-stripped text is used; the original
				// element is what gets buffered. Whitespace-only text is dropped and never
				// forwarded.
				string strText = CleanText(elementText.Content);
				if (!string.IsNullOrEmpty(strText))
				{
					// Counting before the push leaves the text entry itself at zero and credits
					// only the entries before it; for <b>x</b>, b gets TextSize 1 and is kept.
					Stack_IncTextSize(strText.Length);
					Stack_Add(elementText);
				}
			}
			else
			{
				_htmlProcessor.OnTextBlock(htmlParser, elementText);
			}
		}
		public void OnCloseTag					( IHTMLParser htmlParser, HTMLElementClose elementClose )
		{
			if (_bRemoveEmpty)
			{
				//	Ищем атомарный тег с этим ID в стеке.
				//	Если нашли ...
				//	Значит всё что между ними пустое. Выкидываем все из стека до нашего тега включительно.
				//	Если НЕ нашли ...
				//	Дисперсируем содержимое стека и записываем в выход.
				//	Очищаем стек. И записываем в выход закрывающий тег.

				var bRelayClose = true;
				// A result of -1 also covers a close tag with no buffered opener, such as a stray
				// </p>, which then flushes the whole stack.
				var nTagIndex = _stkTags.IndexOf(elementClose.NameID);
				if ((nTagIndex != -1) && _stkTags[nTagIndex].ContentEmpty())
				{
					// For <div>   </div>, the blank text was never pushed and both div counters
					// are 0, so div is removed and neither tag is emitted.
					_stkTags.RemoveFrom(nTagIndex);
					bRelayClose = false;
				}
				if (bRelayClose)
				{
					//	Дисперсируем все теги из стека потому что в середине стека есть качественные данные, 
					//	которые будут полезными в любом случае.
					foreach (TagEntry tagEntry in _stkTags)
					{
						HTMLParser.DisperseElement(htmlParser, tagEntry.Element, _htmlProcessor);
					}
					_stkTags.Clear();
					// Sent after the flush so the inner processor sees the buffered opening tags
					// and text before their close.
					_htmlProcessor.OnCloseTag(htmlParser, elementClose);
				}
			}
			else
			{
				_htmlProcessor.OnCloseTag(htmlParser, elementClose);
			}
		}
		public void OnDirective					( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			// Checked before RemoveEmpty, so discarded comments and directives neither reach the
			// output nor count as content.
			if (_bRemoveComments) return;
			if (_bRemoveEmpty)
			{
				string strText = CleanText(elementText.Content);
				if (!string.IsNullOrEmpty(strText))
				{
					Stack_IncTextSize(strText.Length);
					Stack_Add(elementText);
				}
			}
			else
			{
				_htmlProcessor.OnDirective(htmlParser, elementText);
			}
		}
		public void OnComment					( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if (_bRemoveComments) return;
			if (_bRemoveEmpty)
			{
				string strText = CleanText(elementText.Content);
				if (!string.IsNullOrEmpty(strText))
				{
					Stack_IncTextSize(strText.Length);
					Stack_Add(elementText);
				}
			}
			else
			{
				_htmlProcessor.OnComment(htmlParser, elementText);
			}
		}
		private string CleanText					( string htmlText )
		{
			// Created on first use and reused by later calls.
			if (_textDecoder == null) _textDecoder = new HTMLTextDecoder();
			var strText = _textDecoder.Decode(htmlText);
			// The pattern removes every whitespace run, so "a b" yields a length of 2.
			return Regex.Replace(strText, @"\s*", string.Empty);
		}
		private void Stack_Add					( HTMLElement htmlElement )
		{
			_stkTags.Push(new TagEntry(htmlElement));
		}
		private void Stack_IncElementCount		()
		{
			foreach (TagEntry tagEntry in _stkTags)
			{
				tagEntry.ElementCount += 1;
			}
		}
		private void Stack_IncTextSize			( int nAmount )
		{
			if (nAmount == 0) return;
			foreach (TagEntry tagEntry in _stkTags)
			{
				tagEntry.TextSize += nAmount;
			}
		}
		/// <summary>
		/// Self-closing tags and hr, img, script and td count as content, so an element containing
		/// one of them is kept even when it has no text.
		/// </summary>
		public static bool TagIsContent			( HTMLElementOpen elementOpen )
		{
			if (elementOpen.IsSingle) return true;
			switch (elementOpen.NameID)
			{
				case TagID.hr:
				case TagID.img:
				case TagID.script:
				case TagID.td:
					return true;
			}
			return false;
		}
	}
}
