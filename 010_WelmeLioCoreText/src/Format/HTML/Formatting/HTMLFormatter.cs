/*
 * Writes parsed HTML back out as indented markup to a TextWriter and counts every character it
 * writes. Block tags go on their own line, with one tab per open tag plus BaseIndent. Inline tags
 * and text collect in a TextCompiler and are written as one block just before the next block tag,
 * directive, comment or the end. A stack of TagEntry records whether anything was written inside
 * each open tag, so empty elements close on the same line. Inside pre or code, text goes out raw.
 * SetTarget must be called before OnBegin.
 */
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using System;
using System.IO;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
	public class HTMLFormatter :
		IHTMLFormater
	{
		/// <summary>
		/// Tracks one open tag; WasEmpty is true only when no element and no text was written
		/// inside it, and OnCloseTag uses that to decide on a line break.
		/// </summary>
		private class TagEntry :
			IElementWrapper
		{
			private readonly HTMLElement _htmlElement;

			private int _intElementCount;

			private int _intTextLength;

			public TagEntry(HTMLElement htmlElement)
			{
				_htmlElement = htmlElement;
			}

			public HTMLElement Element { get { return _htmlElement; } }

			public int ElementCount
			{
				get { return _intElementCount; }
				set { _intElementCount = value; }
			}

			public int TextSize
			{
				get { return _intTextLength; }
				set { _intTextLength = value; }
			}

			public bool WasEmpty()
			{
				return (_intElementCount == 0) && (_intTextLength == 0);
			}
		}

		private TextWriter _textWriter;

		private readonly StackOutput<TagEntry> _stkTags = new StackOutput<TagEntry>();

		private bool _bCompact;

		private int _nBaseIndent;

		/// <summary>
		/// Characters already written, including line breaks and tabs, but not text still held in
		/// the compiler.
		/// </summary>
		private int _intOutputPos;

		/// <summary>
		/// While zero, Output_NewLine writes nothing, so the first element starts on the first
		/// line.
		/// </summary>
		private int _intElementCount;

		/// <summary>
		/// False while a pre or code tag is open, switching text to raw output.
		/// </summary>
		private bool _bFormatText;

		private bool _lastInline;

		private readonly TagID[] _atiFormatTags = [TagID.pre, TagID.code];

		private readonly TextCompiler _textCompiler = new();

		public HTMLFormatter()
		{
		}

		public HTMLFormatter(TextWriter textWriter)
		{
			SetTarget(textWriter);
		}

		public int OutputPosition
		{
			get
			{
				// Pending text will be written after the two-character line break from
				// Output_PurgeText, e.g. 40 written plus 12 pending gives 54.
				if(_textCompiler.Length > 0)
					return _intOutputPos + _textCompiler.Length + 2;
				return _intOutputPos;
			}
		}

		public bool Compact
		{
			get { return _bCompact; }
			set { _bCompact = value; }
		}

		public int BaseIndent
		{
			get { return _nBaseIndent; }
			set
			{
				// Negative values clamp to 0.
				value = Math.Max(0, value);
				_nBaseIndent = value;
			}
		}

		public int Indent { get { return _stkTags.Count; } }

		public void SetTarget(TextWriter textWriter)
		{
			_textWriter = textWriter;
		}

		public void OnBegin(IHTMLParser htmlParser)
		{
			_intOutputPos = 0;
			_intElementCount = 0;
			_bFormatText = true;
			_stkTags.Clear();
		}

		public void OnEnd(IHTMLParser htmlParser)
		{
			Output_PurgeText();
			_stkTags.Clear();
			_textWriter.Flush();
		}

		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			// While formatting, an inline tag joins the pending text and counts as text size in
			// the open entries, not as an element.
			if(_bFormatText && TagFormat.IsInline(elementOpen.NameID)) {
				int nSize = _textCompiler.WriteInline(elementOpen.ToMarkUp());
				Stack_IncTextSize(nSize);
				return;
			}
			// The new element is counted in its enclosing entries before it is pushed, and pending
			// text is purged so it lands ahead of the tag.
			Stack_IncElementCount();
			Output_PurgeText();
			// The tag is written before Stack_Add, so it is indented at its parent's depth; inside
			// pre or code it gets no line break.
			OutputValue(elementOpen.ToMarkUp(), _bFormatText, true);
			if(!bSingle && TagFormat.HasClose(elementOpen.NameID))
				Stack_Add(elementOpen);
			// Recomputed after the push, so opening pre turns raw output on for its own content.
			_bFormatText = !_stkTags.ContainsAny(_atiFormatTags);
			_textCompiler.FormatOutput = !TagFormat.FormatedInnerText(elementOpen.NameID);
			_intElementCount++;
		}

		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			int nLength;
			if(_bFormatText) {
				nLength = _textCompiler.WriteText(elementText.Content, _lastInline);
				// Text runs on inline, so a text block that follows keeps its leading space.
				_lastInline = true;
			}
			else {
				// Raw text bypasses the compiler and is written at once.
				_textWriter.Write(elementText.Content);
				nLength = elementText.Content.Length;
				_intOutputPos += nLength;
			}
			Stack_IncTextSize(nLength);
			if(nLength > 0)
				_intElementCount++;
		}

		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			// Read before the pop, so a closing pre is still on the stack and its close tag
			// follows the content without a line break.
			_bFormatText = !_stkTags.ContainsAny(_atiFormatTags);
			_lastInline = TagFormat.IsInline(elementClose.NameID);
			if(_bFormatText && _lastInline) {
				int nSize = _textCompiler.WriteInline(elementClose.ToMarkUp());
				Stack_IncTextSize(nSize);
				return;
			}
			TagEntry tagEntry = Stack_Remove(elementClose);
			// When formatting and an entry is found, only a non-empty element breaks the line, so
			// an empty div gives "<div></div>"; with no entry, the line breaks whenever formatting
			// is on.
			bool bNewLine = _bFormatText && tagEntry != null ? !tagEntry.WasEmpty() : _bFormatText;
			Output_PurgeText();
			OutputValue(elementClose.ToMarkUp(), bNewLine, true);
			_textCompiler.FormatOutput = true;
			_intElementCount++;
		}

		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			// Directives and comments enter the compiler unformatted and are purged at once, so
			// they come out verbatim on their own line.
			bool bOldFormat = _textCompiler.FormatOutput;
			_textCompiler.FormatOutput = false;
			int nLength = _textCompiler.WriteText(elementText.ToMarkUp());
			_textCompiler.FormatOutput = bOldFormat;
			Output_PurgeText();
			Stack_IncTextSize(nLength);
			if(nLength > 0)
				_intElementCount++;
		}

		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			bool bOldFormat = _textCompiler.FormatOutput;
			_textCompiler.FormatOutput = false;
			int nLength = _textCompiler.WriteText(elementText.ToMarkUp());
			_textCompiler.FormatOutput = bOldFormat;
			Output_PurgeText();
			Stack_IncTextSize(nLength);
			if(nLength > 0)
				_intElementCount++;
		}

		private int OutputValue(string strOut, bool bNewLine, bool bIndent)
		{
			if(string.IsNullOrEmpty(strOut))
				return 0;
			if(bNewLine)
				Output_NewLine(bIndent);
			_textWriter.Write(strOut);
			_intOutputPos += strOut.Length;
			return strOut.Length;
		}
		private bool Output_PurgeText()
		{
			if(_textCompiler.Length > 0) {
				Output_NewLine(false);
				string strText = _textCompiler.Compile();
				_textWriter.Write(strText);
				_intOutputPos += strText.Length;
				return true;
			}
			return false;
		}

		private void Output_NewLine(bool bIndent)
		{
			// No line break in compact mode, at the very start, or before any element has been
			// counted.
			if(_bCompact)
				return;
			if(_intOutputPos == 0)
				return;
			if(_intElementCount == 0)
				return;
			_textWriter.Write("\r\n");
			_intOutputPos += 2;
			if(bIndent) {
				// Depth is read when the break is written: before the push for an open tag and
				// after the pop for a close tag, so a pair lines up.
				string strIndent = new('\t', _nBaseIndent + _stkTags.Count);
				_textWriter.Write(strIndent);
				_intOutputPos += strIndent.Length;
			}
		}

		private void Stack_Add(HTMLElement htmlElement)
		{
			_stkTags.Push(new TagEntry(htmlElement));
			// Keeps the compiler's indent in step with the tag depth.
			_textCompiler.Indent = _stkTags.Count;
		}

		private void Stack_IncElementCount()
		{
			foreach(TagEntry tagEntry in _stkTags)
				tagEntry.ElementCount = tagEntry.ElementCount + 1;
		}

		private void Stack_IncTextSize(int nAmount)
		{
			if(nAmount == 0)
				return;
			foreach(TagEntry tagEntry in _stkTags)
				tagEntry.TextSize = tagEntry.TextSize + nAmount;
		}

		private TagEntry Stack_Remove(HTMLElement htmlElement)
		{
			TagEntry tagEntry = null;
			// With an empty stack the result is null, which OnCloseTag handles.
			if(_stkTags.Count > 0)
				tagEntry = _stkTags.PopUnwind(htmlElement.NameID);
			_textCompiler.Indent = _stkTags.Count;
			return tagEntry;
		}
	}
}
