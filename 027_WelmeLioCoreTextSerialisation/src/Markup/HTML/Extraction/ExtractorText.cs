namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Globalization;
	using System.IO;

	using Markup.HTML.Common;
	using Markup.HTML.Interface;
	using Markup.HTML.Elements;

	/// <summary>
	/// Class serves as an IHTMLProcessor
	/// Takes IHTMLParser input and produces a text-only output
	/// </summary>
	public class ExtractorText : IHTMLProcessor
	{
		#region Private Members
		/// <summary>
		/// Holds the line being built; it is written to the output only by WriteLine, so text still
		/// here when a writer is swapped never reaches it.
		/// </summary>
		readonly StringBuilder _acLineBuffer = new StringBuilder();

		private TextWriter _textWriterOut;
		private TextWriter _textWriter;

		private int _nIndent;
		private int _intLineCount;
		/// <summary>
		/// Count of line breaks to put before the next visible character; set by WriteLine and
		/// spent by WriteChar, so breaks are deferred until real text follows.
		/// </summary>
		private int _intNLPending;
		/// <summary>
		/// If this is not true, we are dealing with HTML snippet which has no &lt;html&gt; &lt;/html&gt; (and maybe no &lt;body&gt;).
		/// This means that we must be more selective about the text we store
		/// </summary>
		private bool _bHaveHTMLTag;

		/// <summary>
		/// One entry per open list, innermost last: the next item number for an ordered list, or -1
		/// for an unordered one.
		/// </summary>
		readonly List<int> _stkListPositions = new List<int>();

		/// <summary>
		/// One entry per open table, innermost last; nested tables keep their own row and column
		/// counters.
		/// </summary>
		readonly List<TablePosition> _stkTablePositions = new List<TablePosition>();

		private class TablePosition
		{
			public int Row;
			public int Column;
		}

		#endregion
		#region Constructors
		/// <summary>
		/// Called to initialise the instance
		/// </summary>
		public ExtractorText()
		{
		}

		/// <summary>
		/// Initialises instance, specifying output
		/// </summary>
		public ExtractorText(TextWriter textWriter)
		{
			_textWriterOut = textWriter;
		}
		#endregion
		#region Data Interface
		/// <summary>
		/// Gets or sets the output writer
		/// </summary>
		public TextWriter Output
		{
			get { return _textWriterOut; }
			set { _textWriterOut = value; }
		}
		#endregion

		#region IHTMLProcessor Members
		/// <summary>
		/// Called when the input source has been opened for parsing
		/// </summary>
		public void OnBegin(IHTMLParser htmlParser)
		{
			_nIndent = 0;
			_acLineBuffer.Length = 0;
			_intLineCount = 0;
			_intNLPending = 0;
			_bHaveHTMLTag = false;

			_stkListPositions.Clear();
			_stkTablePositions.Clear();

			// Output goes to this working writer, which is cleared again in OnEnd, so changing
			// Output mid-parse does not redirect the current run.
			_textWriter = _textWriterOut;
		}

		/// <summary>
		/// Called when the input source has been closed
		/// </summary>
		public void OnEnd(IHTMLParser htmlParser)
		{
			// Flushes whatever text is still buffered; without this the final line would be lost.
			WriteLine(0);

			_textWriter = null;
		}

		/// <summary>
		/// Called when an opening or single tag has been extracted
		/// </summary>
		/// <param name="elementOpen">Opening/Single tag element</param>
		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			int nIndex;
			switch (elementOpen.NameID)
			{
				case TagID.html:	// something bigger than body
					_bHaveHTMLTag = true;
					break;
				//--- Lines
				case TagID.br:
					WriteLine(1);
					break;
				//--- Table
				case TagID.table:
					TableStack_Push();
					break;
				case TagID.tr:
					TableStack_IncRow();
					break;
				case TagID.td:
					nIndex = TableStack_IncColumn();
					// A tab goes only between cells, so the first cell of a row (index 0) starts
					// without a leading separator.
					if (nIndex > 0) WriteSeperator();
					break;
				//--- List
				case TagID.ol:
					ListStack_Push(true);
					Indent();
					break;
				case TagID.ul:
					ListStack_Push(false);
					Indent();
					break;
				case TagID.li:
					nIndex = ListStack_Next();
					WriteLine(1);
					// -1 marks an unordered list, or an item with no open list, and gets a bullet
					// instead of a number.
					if (nIndex == -1) WriteText("* ");
					else
					{
						WriteText(nIndex.ToString(CultureInfo.CurrentCulture));
						WriteText(" ");
					}
					break;
				//--- Paragraphs and Blocks
				case TagID.p:
					break;
				case TagID.tbody:
					break;
			}
		}

		/// <summary>
		/// Called when a text block has been extracted
		/// </summary>
		/// <param name="elementText">Text block element</param>
		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			// Text inside style or script anywhere up the stack is never written.
			bool bAllow = !htmlParser.TagStack.Contains(
				Markup.HTML.Common.TagID.style
				) &&
				!htmlParser.TagStack.Contains(
				Markup.HTML.Common.TagID.script
				);
			// For a full document only text under body is kept, which drops title and other head
			// text; snippets without an html tag keep all other text.
			if (bAllow && _bHaveHTMLTag) bAllow = htmlParser.TagStack.Contains(
				Markup.HTML.Common.TagID.body
				);
			if (bAllow) WriteText(
				Markup.HTML.Common.HTMLText.HtmlDecode(elementText.Content)
				);
		}

		/// <summary>
		/// Called when an ending or single tag has been extracted
		/// </summary>
		/// <param name="elementClose">Close/Single tag element</param>
		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			switch (elementClose.NameID)
			{
				case TagID.p:
					// Two pending breaks leave one blank line after a paragraph, but only once
					// more text follows.
					WriteLine(2);
					break;
				case TagID.tr:
					WriteLine(1);
					break;
				//--- Table
				case TagID.table:
					TableStack_Pop();
					break;
				//--- List
				case TagID.ol:
					ListStack_Pop();
					Outdent();
					break;
				case TagID.ul:
					ListStack_Pop();
					Outdent();
					break;
			}
		}

		/// <summary>
		/// Called when a directive element has been extracted
		/// </summary>
		/// <param name="elementText">Directive element</param>
		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
		}

		/// <summary>
		/// Called when a comment element has been extracted
		/// </summary>
		/// <param name="elementText">Comment element</param>
		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
		}

		#endregion

		#region Private Text Methods
		private void WriteText(string strSource)
		{
			for (int n = 0; n < strSource.Length; n++)
			{
				char c = strSource[n];
				// Every whitespace character, newlines included, becomes at most one space, so
				// source line breaks never reach the output.
				if (char.IsWhiteSpace(c)) WriteSpace();
				else WriteChar(c);
			}
		}

		private void WriteSpace()
		{
			// No space at line start or after another space, so leading and repeated whitespace
			// collapse.
			if (
				_acLineBuffer.Length > 0 &&
				_acLineBuffer[_acLineBuffer.Length - 1] != ' '
				)
			{
				_acLineBuffer.Append(' ');
			}
		}

		private void WriteSeperator()
		{
			WriteChar('\t');
		}

		private void WriteChar(char cSource)
		{
			// Pending breaks and the indent are added only when a visible character arrives, so
			// blank lines never appear at the start or end.
			if (_acLineBuffer.Length == 0)
			{ // NB: Ignore empty lines (ie. unused leading blank lines won't appear)
				// Before the first written line pending breaks are discarded. Note the loop runs
				// at least once, so a later line always starts on a new line even with no breaks
				// pending.
				if (_intLineCount > 0)
				{ // ..and always ignore empty lines (ie. trailing blank lines won't appear)
					do
					{
						_acLineBuffer.AppendLine();
						_intNLPending--;
					} while (_intNLPending > 0);
				}
				_acLineBuffer.Append('\t', _nIndent);
			}
			_acLineBuffer.Append(cSource);
		}

		private void WriteLine(int intLines)
		{
			// An empty buffer writes nothing and does not count as a line; only the pending break
			// count is replaced.
			if (_acLineBuffer.Length > 0)
			{
				_textWriter.Write(_acLineBuffer.ToString());
				_acLineBuffer.Length = 0;
				_intLineCount++;
			}
			// Replaces rather than adds, so a br followed by a closing p gives 2 breaks, not 3.
			_intNLPending = Math.Max(0, intLines);
		}

		#endregion
		#region Private Indent / Outdent Methods

		private void Indent()
		{
			_nIndent++;
		}

		private void Outdent()
		{
			_nIndent--;
			// Clamped at zero so surplus closing list tags cannot make the indent negative.
			_nIndent = Math.Max(0, _nIndent);
		}

		#endregion

		#region Private List Element Methods

		private void ListStack_Push(bool bOrdered)
		{
			_stkListPositions.Add(bOrdered ? 1 : -1);
		}

		private int ListStack_Next()
		{
			int intNumber = -1;
			int intIndex = _stkListPositions.Count - 1;
			if (intIndex >= 0)
			{
				intNumber = _stkListPositions[intIndex];
				// Only ordered lists advance; e.g. an ol gives items 1, 2, 3 and the counter ends
				// at 4.
				if (intNumber > -1) _stkListPositions[intIndex] = intNumber + 1;
			}
			return intNumber;
		}

		private void ListStack_Pop()
		{
			int intIndex = _stkListPositions.Count - 1;
			if (intIndex >= 0) _stkListPositions.RemoveAt(intIndex);
		}

		#endregion

		#region Private Table Element Methods

		private void TableStack_Push()
		{
			TablePosition tableInfo = new TablePosition();
			// Starts at -1 so the first tr makes row 0 and the first td makes column 0.
			tableInfo.Row = -1;
			tableInfo.Column = -1;
			_stkTablePositions.Add(tableInfo);
		}

		private int TableStack_IncRow()
		{
			int intIndex = _stkTablePositions.Count - 1;
			if (intIndex >= 0)
			{
				TablePosition tableInfo = _stkTablePositions[intIndex];
				tableInfo.Row++;
				// Each new row resets the column, so its first td again returns 0 and gets no
				// separator.
				tableInfo.Column = -1;
				return tableInfo.Row;
			}
			return -1;
		}

		private int TableStack_IncColumn()
		{
			int intIndex = _stkTablePositions.Count - 1;
			if (intIndex >= 0)
			{
				TablePosition tableInfo = _stkTablePositions[intIndex];
				tableInfo.Column++;
				return tableInfo.Column;
			}
			return -1;
		}

		private void TableStack_Pop()
		{
			int intIndex = _stkTablePositions.Count - 1;
			if (intIndex >= 0) _stkTablePositions.RemoveAt(intIndex);
		}

		#endregion
	}
}
