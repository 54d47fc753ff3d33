/*
 * Rewrites markup with line breaks and indentation as the parser calls back for each element. Tags
 * go on new lines indented by one tab per open tag plus BaseIndent, unless Compact is set. A stack
 * of TagEntry items mirrors the open tags and counts what each one holds, which decides whether a
 * close tag goes on its own line. Directives and comments are buffered in a TextCompiler and
 * flushed before the next output. SetTarget must be given a writer before any callback runs, and
 * OnBegin resets position, counts and stack for each run.
 */
using System;
using System.IO;
using System.Linq;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.PipeLine;

namespace WelmeLio.Core.WEB.Markup.XML.Formatting
{
	/// <summary>
	/// XML Formatter
	/// </summary>
	public class  XMLFormatter : IXMLProcessor
	{
		// Variables
		TextWriter m_textWriter;
		bool m_bCompact;
		int m_nBaseIndent;

		/// <summary>
		/// Characters written and elements output so far; both are reset by OnBegin and both gate
		/// Output_NewLine.
		/// </summary>
		int m_intOutputPos,
		    m_intElementCount;

		readonly StackOutput<TagEntry>
			m_stkTags = new StackOutput<TagEntry>();
			
		readonly TextCompiler 
			m_textCompiler = new TextCompiler();

		public XMLFormatter()
		{
		}

		public XMLFormatter(TextWriter textWriter)
		{
			SetTarget(textWriter);
		}

		/// <summary>
		/// One open tag and what has been written inside it at any depth, with ElementCount rising
		/// for every tag opened below it and TextSize adding every text length written below it.
		/// </summary>
		class TagEntry : IElementWrapper
		{
			readonly XMLElement
				_xmlElement;
			int _intElementCount;
			int _intTextLength;
			
			public TagEntry(XMLElement xmlElement)
			{
				_xmlElement = xmlElement;
			}

			public XMLElement Element
			{
				get { return _xmlElement; }
			}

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
				return _intElementCount == 0 && _intTextLength == 0;
			}
		}

		#region Properties

		public int OutputPosition
		{
			get
			{
				// Buffered compiler text counts as if already flushed, plus 2 for the "\r\n" that
				// may come before it, so position 40 with 10 buffered characters reports 52.
				return m_textCompiler.Length > 0
					       ? m_intOutputPos + m_textCompiler.Length + 2
					       : m_intOutputPos;
			}
		}
		
		public bool Compact
		{
			get { return m_bCompact; }
			set { m_bCompact = value; }
		}

		public int BaseIndent
		{
			get { return m_nBaseIndent; }
			set
			{
				// Negative values are clamped to 0 so the indent string length is never negative.
				value = Math.Max(0, value);
				m_nBaseIndent = value;
			}
		}


		public int Indent
		{
			get { return m_stkTags.Count; }
		}


		#endregion Properties

		public void SetTarget(TextWriter textWriter)
		{
			m_textWriter = textWriter;
		}
		
		public void OnBegin(IXMLParser xmlParser)
		{
			m_intOutputPos = 0;
			m_intElementCount = 0;
			m_stkTags.Clear();
		}

		public void OnEnd(IXMLParser xmlParser)
		{
			Output_PurgeText();
			m_stkTags.Clear();
		}
	
		public void OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle)
		{
			// Ancestors count this tag before it is pushed, so its own entry starts at zero, and
			// it is written before the push, so it is indented at its parent's depth.
			Stack_IncElementCount();
			Output_PurgeText();
			OutputValue(elementOpen.ToMarkUp(), true, true);
			
			if (!bSingle)
			{
				Stack_Add(elementOpen);
			}

			m_textCompiler.FormatOutput = true;
			m_intElementCount++;
		}

		public void OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose)
		{
			// Popping before writing puts the close tag at the same depth as its open tag.
			var entryTag = Stack_Remove(elementClose);
			// A tag that held no elements, or only text, closes on the same line, as in <a>x</a>,
			// so its text is kept as it was; otherwise the close tag starts a new indented line.
			var bCloseInline = entryTag != null && entryTag.ElementCount > 0;
			
			// Flush out any text
			Output_PurgeText();
			OutputValue(elementClose.ToMarkUp(), bCloseInline, true); 
			m_textCompiler.FormatOutput = true;
			m_intElementCount++;
		}

		public void OnTextBlock(IXMLParser xmlParser, XMLElementText elementText)
		{
			// Text goes straight to the writer with no line break or indent and bypasses the
			// compiler, so its whitespace is kept.
			m_textWriter.Write(elementText.Content);
			var textLength = elementText.Content.Length;
			m_intOutputPos += textLength;
			Stack_IncTextSize(textLength);
			
			if (textLength > 0)
			{
				m_intElementCount++;
			}
		}

		public void OnDirective(IXMLParser xmlParser, XMLElementText elementText)
		{
			// Formatting is off only while the directive is buffered, so its markup is kept as
			// written; the flag is then restored and the buffer is flushed at once onto a new
			// unindented line.
			var bFormatOutput = m_textCompiler.FormatOutput;
			m_textCompiler.FormatOutput = false;
			var textLength = m_textCompiler.WriteText(elementText.ToMarkUp());
			m_textCompiler.FormatOutput = bFormatOutput;

			Output_PurgeText();
			Stack_IncTextSize(textLength);
			if (textLength > 0)
			{
				m_intElementCount++;
			}
		}

		public void OnComment(IXMLParser xmlParser, XMLElementText elementText)
		{
			var bFormatOutput = m_textCompiler.FormatOutput;
			m_textCompiler.FormatOutput = false;
			// Buffered and flushed like a directive, and only a non-empty result counts as an
			// element.
			var textLength = m_textCompiler.WriteText(elementText.ToMarkUp());
			m_textCompiler.FormatOutput = bFormatOutput;

			Output_PurgeText();
			Stack_IncTextSize(textLength);
			if (textLength > 0)
			{
				m_intElementCount++;
			}
		}


		int OutputValue(string strOut, bool bNewLine, bool bIndent)
		{
			// Null or empty output writes nothing, not even the line break, and returns 0.
			if (string.IsNullOrEmpty(strOut))
			{
				return 0;
			}

			if (bNewLine)
			{
				Output_NewLine(bIndent);
			}
			m_textWriter.Write(strOut);
			m_intOutputPos += strOut.Length;
			return strOut.Length;
		}

		bool Output_PurgeText()
		{
			if (m_textCompiler.Length > 0)
			{
				// Buffered text starts a fresh line with no tabs; any indent comes from the
				// compiler's own Indent.
				Output_NewLine(false);
				var strTextOutput = m_textCompiler.Compile();
				m_textWriter.Write(strTextOutput);
				m_intOutputPos += strTextOutput.Length;
				return true;
			}

			return false;
		}

		void Output_NewLine(bool bIndent)
		{
			// No break in compact mode, at the very start of output, or before any element has
			// been counted, so the document never begins with a blank line.
			if (m_bCompact)
			{
				return;
			}
			if (m_intOutputPos == 0)
			{
				return;
			}
			if (m_intElementCount == 0)
			{
				return;
			}

			m_textWriter.Write("\r\n");
			m_intOutputPos += 2;
			if (bIndent)
			{
				// With BaseIndent 1 and two tags open, this writes three tabs.
				var strIndent = new string('\t', m_nBaseIndent + m_stkTags.Count);
				m_textWriter.Write(strIndent);
				m_intOutputPos += strIndent.Length;
			}
		}

		void Stack_Add(XMLElement xmlElement)
		{
			m_stkTags.Push(new TagEntry(xmlElement));
			// Keeps the compiler's indent level equal to the stack depth.
			m_textCompiler.Indent = m_stkTags.Count;
		}

		void Stack_IncElementCount()
		{
			// Every open tag is counted, not only the innermost one.
			foreach (var tagEntry in m_stkTags)
			{
				tagEntry.ElementCount++;
			}
		}

		void Stack_IncTextSize(int nAmount)
		{
			if (nAmount == 0)
			{
				return;
			}

			foreach (var tagEntry in m_stkTags)
			{
				tagEntry.TextSize += nAmount;
			}
		}
		
		/// <summary>
		/// Unwinds to the innermost open tag of the close tag's name, matched as the parser matches
		/// it, since a close tag carries its own ID; the compiler indent is resynced even when
		/// nothing was popped.
		/// </summary>
		TagEntry Stack_Remove(XMLElement xmlElement)
		{
			TagEntry entryTag = null;
			if (m_stkTags.Count > 0)
			{
				var entryOpen = m_stkTags.LastOrDefault(tagEntry => string.Equals(tagEntry.Element.Name, xmlElement.Name, StringComparison.OrdinalIgnoreCase));
				if (entryOpen != null)
					entryTag = m_stkTags.PopUnwind(entryOpen.Element.ID);
			}
			m_textCompiler.Indent = m_stkTags.Count;
			return entryTag; 
		}
	}
}
