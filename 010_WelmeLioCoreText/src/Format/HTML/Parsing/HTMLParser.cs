/*
 * Parses HTML and pushes every element to an IHTMLProcessor callback, or to several processors
 * wrapped in a ProcessorRelay, rather than returning the elements. A whole-document run brackets
 * the element callbacks with OnBegin and OnEnd, while a snippet run sends only the elements. The
 * _bProcessing flag makes a call that arrives during a run return without doing anything.
 * Initialise and finalise reset the tag stack and the FactStore exposed as MetaData. Element
 * creation and the stack and whitespace handling match the iterator variant, except that
 * self-closing tags are never pushed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Shared;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using WelmeLio.Core.Text.Format.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Format.HTML.PipeLine;
using WelmeLio.Core.Text.Format.Markup.Elements;
using WelmeLio.Core.Text.Format.Markup.Parser;

namespace WelmeLio.Core.Text.Format.HTML.Parsing
{
	public class HTMLParser : MarkUpParser<HTMLElement>, IHTMLParserStream, IHTMLParser
	{
		public HTMLParser() : base()
		{
			_tagStack = new StackElement();
			_tagIDCache = new EnumCache<TagID>(TagID.Unknown, HTMLExtra.MAX_TAG_LENGTH);
		}


		public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor)
		{
			ProcessSource(strHTML, htmlProcessor, (Func<bool>)null);
		}

		public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			using (StringReader textReader = new StringReader(strHTML))
			{
				ProcessSource(textReader, htmlProcessor, funcRunning);
			}
		}

		public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor)
		{
			ProcessSource(textReader, htmlProcessor, (Func<bool>)null);
		}

		public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			// A call that arrives while a run is active, for example from inside a processor
			// callback, is silently ignored; the flag is set in _ProcessInitialise and cleared in
			// the finally block.
			if (_bProcessing) return;

			try
			{
				_ProcessInitialise();

				htmlProcessor.OnBegin(this);

				// The processor receives the parser itself, so its callbacks can read TagStack and
				// MetaData while elements are still being produced.
				HTMLParser.DisperseElements(this, _ProcessSource(textReader), htmlProcessor, funcRunning);

				htmlProcessor.OnEnd(this);
			}
			finally
			{
				_ProcessFinalise();
			}
		}

		public void ProcessSnippet(string strHTML, IHTMLProcessor htmlProcessor)
		{
			ProcessSnippet(strHTML, htmlProcessor, (Func<bool>)null);
		}

		public void ProcessSnippet(string strHTML, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			using (StringReader textReader = new StringReader(strHTML))
			{
				ProcessSnippet(textReader, htmlProcessor, funcRunning);
			}
		}

		public void ProcessSnippet(TextReader textReader, IHTMLProcessor htmlProcessor)
		{
			ProcessSnippet(textReader, htmlProcessor, (Func<bool>)null);
		}

		public void ProcessSnippet(TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			if (_bProcessing) return;

			try
			{
				_ProcessInitialise();

				// A snippet gets no OnBegin or OnEnd, so a processor that sets itself up in
				// OnBegin only sees the element callbacks.
				HTMLParser.DisperseElements(this, _ProcessSource(textReader), htmlProcessor, funcRunning);
			}
			finally
			{
				_ProcessFinalise();
			}
		}

		public static void DisperseElements(IHTMLParser htmlParser, IEnumerable<HTMLElement> enumElements, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			if (funcRunning != null)
			{
				foreach (HTMLElement element in enumElements)
				{
					// The callback is checked before each element, so returning false stops the
					// run before the next element is dispatched; an element already being handled
					// is allowed to finish.
					if (funcRunning() == false) break;

					HTMLParser.DisperseElement(htmlParser, element, htmlProcessor);
				}
			}
			else
			{
				foreach (HTMLElement element in enumElements)
				{
					HTMLParser.DisperseElement(htmlParser, element, htmlProcessor);
				}
			}
		}

		public static void DisperseElement(IHTMLParser htmlParser, HTMLElement elementPage, IHTMLProcessor htmlProcessor)
		{
			// Each cast matches the type that CreateElement builds for that structure, so it holds
			// for elements from this parser. A Structure value not listed here is skipped without
			// any callback.
			switch (elementPage.Structure)
			{
				case StructureType.TagOpen:
					{
						htmlProcessor.OnOpenTag(htmlParser, (HTMLElementOpen)elementPage, false);

						break;
					}

				case StructureType.TagSingle:
					{
						// Self-closing tags reuse OnOpenTag with the flag set to true; no
						// OnCloseTag follows for them.
						htmlProcessor.OnOpenTag(htmlParser, (HTMLElementOpen)elementPage, true);

						break;
					}

				case StructureType.Text:
					{
						htmlProcessor.OnTextBlock(htmlParser, (HTMLElementText)elementPage);

						break;
					}

				case StructureType.TagClose:
					{
						htmlProcessor.OnCloseTag(htmlParser, (HTMLElementClose)elementPage);

						break;
					}

				case StructureType.Xml:
				case StructureType.Directive:
					{
						htmlProcessor.OnDirective(htmlParser, (HTMLElementText)elementPage);

						break;
					}

				case StructureType.Comment:
					{
						htmlProcessor.OnComment(htmlParser, (HTMLElementText)elementPage);

						break;
					}
			}
		}

		public void ProcessSource(string strHTML, IEnumerable<IHTMLProcessor> enumProcessors)
		{
			// ProcessorRelay is handed to the single-processor overload, so the processors share
			// one run and one set of OnBegin and OnEnd calls.
			ProcessSource(strHTML, new ProcessorRelay(enumProcessors), (Func<bool>)null);
		}

		public void ProcessSource(string strHTML, IEnumerable<IHTMLProcessor> enumProcessors, Func<bool> funcRunning)
		{
			using (StringReader textReader = new StringReader(strHTML))
			{
				ProcessSource(textReader, new ProcessorRelay(enumProcessors), funcRunning);
			}
		}

		public void ProcessSource(TextReader textReader, IEnumerable<IHTMLProcessor> enumProcessors)
		{
			ProcessSource(textReader, new ProcessorRelay(enumProcessors), (Func<bool>)null);
		}

		public void ProcessSource(TextReader textReader, IEnumerable<IHTMLProcessor> enumProcessors, Func<bool> funcRunning)
		{
			ProcessSource(textReader, new ProcessorRelay(enumProcessors), funcRunning);
		}


		public IElementStack TagStack
		{
			get { return _tagStack; }
		}

		public FactStore MetaData
		{
			// The store is created lazily on first access. Finalise sets it to null, so each run
			// begins with a fresh store unless MetaData was read before the run, in which case
			// Initialise clears that store.
			get { return _factStore ?? (_factStore = new FactStore()); }
		}


		protected override HTMLElement CreateElement(StructureType structTag, string strName, string strContent)
		{
			switch (structTag)
			{
				case StructureType.TagOpen:
				case StructureType.TagSingle:
					{
						return new HTMLElementOpen(structTag, _tagIDCache.Parse(strName), strName, strContent);
					}

				case StructureType.TagClose:
					{
						HTMLElementClose closeElement = new HTMLElementClose(structTag, _tagIDCache.Parse(strName), strName, strContent);
						// The open tag is found before PostProcessElement pops it, so the close
						// element can hold a reference to its open tag; the link is null when
						// nothing matches.
						closeElement.OpenTag = _tagStack.FindMatching(closeElement.NameID) as HTMLElementOpen;

						return closeElement;
					}

				case StructureType.Xml:
				case StructureType.Directive:
					{
						return new HTMLElementText(structTag, strName, strContent);
					}
			}

			return new HTMLElementText(structTag, strContent);
		}

		protected override void PreProcessElement(HTMLElement elementProcess)
		{
			if (elementProcess is HTMLElementOpen)
			{
				// Self-closing tags are not pushed, so the stack holds only tags that still wait
				// for a close tag.
				if (elementProcess.Structure != StructureType.TagSingle && TagFormat.HasClose(elementProcess.NameID)) _tagStack.Push(elementProcess);
			}
		}

		protected override void PostProcessElement(HTMLElement elementProcess)
		{
			if (elementProcess is HTMLElementOpen)
			{
				switch (elementProcess.NameID)
				{
					case TagID.script:
					case TagID.style:
						{
							EnterEmbeddedBlock(elementProcess.NameID.ToString());
							break;
						}
				}

				if (TagFormat.FormatedInnerText(elementProcess.NameID))
				{
					CompactWhiteSpace = false;
				}
			}
			else
			{
				HTMLElementClose closeElement = elementProcess as HTMLElementClose;
				if (closeElement != null)
				{
					if (closeElement.HasOpenTag())
					{
						_tagStack.PopUnwind(closeElement.NameID);
					}

					if (CompactWhiteSpace == false)
					{
						// For example, after opening a formatted-text tag and then a tag inside
						// it, closing the inner tag leaves the outer one on the stack and
						// compaction stays off; closing the outer tag turns it back on.
						CompactWhiteSpace = (TagStack.Contains(el => TagFormat.FormatedInnerText(el.NameID)) == false);
					}
				}
			}
		}


		private void _ProcessInitialise()
		{
			_bProcessing = true;

			_tagStack.Clear();
			// A store exists here only if MetaData was read outside a run.
			if (_factStore != null) _factStore.Clear();
		}

		private void _ProcessFinalise()
		{
			_bProcessing = false;

			_tagStack.Clear();

			// The store is dropped instead of cleared, so a reference a caller obtained during the
			// run still holds that run's facts.
			_factStore = null;
		}


		private bool _bProcessing;
		private readonly StackElement _tagStack;
		private FactStore _factStore;
		private readonly EnumCache<TagID> _tagIDCache;
	}
}
