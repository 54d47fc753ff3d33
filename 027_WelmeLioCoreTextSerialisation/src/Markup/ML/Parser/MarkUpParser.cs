/*
 * Scans markup one character at a time through a swappable per-character handler and yields
 * elements lazily as tags, text, comments and declarations complete. Each handler appends to a
 * shared text buffer and returns true when an element is done. ProcessSource then builds the
 * element through the derived CreateElement, with PreProcessElement called before it is yielded
 * and PostProcessElement after. Text that comes before a tag is emitted first through a
 * delayed-text flag. A derived class can switch into embedded mode, which reads a body raw until
 * the close tag for a given name and then emits a synthetic close element.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Markup.ML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.ML.Parser
{
	/// <summary>
	/// Abstract class to create simple markup parsers (derived from XML and HTML)
	/// </summary>
	public abstract class MarkUpParser<T> where T : MarkUpElement
	{
		//	Instantiation
		protected MarkUpParser()
		{
		}

		//	Delegates
		private delegate bool ProcessCharDelegate(char cProcess);

		//	Processing
		public IEnumerable<T> ProcessSource(TextReader textReader)
		{
			// Only the position, element count, read buffer and handler are reset here; the text
			// buffer, compaction flag and current structure carry over from an earlier run.
			_intSourcePos = 0;
			_intElementCount = 0;

			_intBufPos = _intBufFilled = 0;
			_charProcDelegate = ProcessText;

			// ReadChar returns '\0' at end of input, so a NUL character inside the source also
			// ends the loop.
			for (char cProcess = ReadChar(textReader); cProcess != '\0'; cProcess = ReadChar(textReader))
			{
				_intSourcePos++;
				_intCharCount++;

				// The delay flag means text was pending before a tag. That text is yielded now as
				// a Text element while the tag itself is still being scanned.
				if (_charProcDelegate(cProcess) || _bDelayCloseText)
				{
					T elementProcess = CreateElement(_bDelayCloseText ? StructureType.Text : _structCurrent, _strName, _strContent);

					PreProcessElement(elementProcess);
					// PostProcessElement runs only when the consumer asks for the next element, so
					// if enumeration stops early it never runs for the last element yielded.
					yield return elementProcess;
					_intElementCount++;
					PostProcessElement(elementProcess);

					_intDelayEndPositon = -1;
					// A positive count means embedded mode has just ended on its exit token, so a
					// close element named by the token follows the body text: for
					// "<script>x</script>" the text "x" comes first, then a close named "script".
					if (_intExitTokenMatches > 0)
					{
						elementProcess = CreateElement(StructureType.TagClose, _strBlockExitToken, string.Empty);

						PreProcessElement(elementProcess);
						yield return elementProcess;
						_intElementCount++;
						PostProcessElement(elementProcess);

						_strBlockExitToken = string.Empty;
						_intExitTokenMatches = -2;
					}

					ResetState();
				}
			}

			// Text still in the buffer at end of input, including an unterminated embedded body,
			// is emitted untrimmed.
			if (_sbBuffer.Length > 0)
			{
				T elementProcess = CreateElement(StructureType.Text, string.Empty, GetBuffer(false));

				PreProcessElement(elementProcess);
				yield return elementProcess;
				_intElementCount++;
				PostProcessElement(elementProcess);
			}
		}

		/// <summary>
		/// While delayed text or an embedded body is being yielded, this gives the position just
		/// before its '&lt;'; a stored value of 0 counts as unset.
		/// </summary>
		public int SourcePosition { get { return _intDelayEndPositon <= 0 ? _intSourcePos : _intDelayEndPositon; } }
		public int ElementCount { get { return _intElementCount; } }
		protected bool CompactWhiteSpace { get { return _bTextCompactWS; } set { _bTextCompactWS = value; } }
		protected virtual void PreProcessElement(T elementProcess) { }
		protected virtual void PostProcessElement(T elementProcess) { }
		protected void EnterEmbeddedBlock(string strExitToken)
		{
			_strBlockExitToken = strExitToken.ToLower();
			_intExitTokenMatches = -2;
			_intParamDepth = 0;
			_structCurrent = StructureType.Text;
			_charProcDelegate = ProcessEmbedded;
		}
		protected abstract T CreateElement(StructureType structTag, string strName, string strContent);

		//	Text
		private bool ProcessText(char cProcess)
		{
			switch (cProcess)
			{
				case ' ':
				case '\t':
				case '\n':
				case '\r':
					// A whitespace character is never kept as itself; it is added as one space
					// only if the buffer does not already end in a space, so "a", space, newline,
					// tab, "b" becomes "a b".
					if (_bTextCompactWS)
					{
						if (!BufferEndsWith(' '))
							_sbBuffer.Append(' ');
						return false;
					}
					break;
				case '<':
					// The '<' is buffered too, so "< p" stays literal text when no tag follows.
					// Setting -1 makes the loop's increment number the next character 0.
					_charProcDelegate = ProcessName;
					_intCharCount = -1;
					break;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		//	Opening
		private bool ProcessName(char cProcess)
		{
			if (_intCharCount == 0)
			{
				switch (cProcess)
				{
					case '/': // Close tag
						DelayCloseText(2);
						_structCurrent = StructureType.TagClose;
						return false;
					case '?': // XML
						// An XML declaration is recognised only before any element has been
						// yielded; a later "<?" is kept as literal text.
						if (_intElementCount == 0)
						{
							DelayCloseText(2);
							_structCurrent = StructureType.Xml;
							_charProcDelegate = ProcessXml;
						}
						else
						{
							_sbBuffer.Append(cProcess);
							_charProcDelegate = ProcessText;
						}
						return false;
					case '!': // Directive / comment
						// The '!' is not buffered, so in "<!--" the first dash lands in an empty
						// buffer and the second dash finds the buffer starting with '-'.
						DelayCloseText(2);
						_structCurrent = StructureType.Directive;
						return false;
					default:
						if (IsValidTagStart(cProcess))
						{
							DelayCloseText(2);

							_sbBuffer.Append(cProcess);
							_structCurrent = StructureType.TagOpen;
						}
						else
						{
							_sbBuffer.Append(cProcess);
							_charProcDelegate = ProcessText;
						}
						return false;
				}
			}

			switch (cProcess)
			{
				case '>':
					_charProcDelegate = ProcessText;
					// A trailing slash before '>' marks a self-closed tag and is removed, so
					// "<br/>" gives the name "br".
					if (BufferEndsWith('/'))
					{
						_structCurrent = StructureType.TagSingle;
						_sbBuffer.Length -= 1;
					}

					_strName = GetBuffer(true);
					return true;
				case ' ':
				case '\t':
				case '\n':
				case '\r':
					_charProcDelegate = ProcessTag;

					_strName = GetBuffer(true);
					break;
				case '-':
					// The buffered dash is dropped and compaction is switched off so that the
					// comment text is kept as written; ProcessComment turns compaction back on.
					if (_structCurrent == StructureType.Directive && BufferStartsWith('-'))
					{
						ClearBuffer();

						_structCurrent = StructureType.Comment;
						_charProcDelegate = ProcessComment;
						_bTextCompactWS = false;
					}
					else
						_sbBuffer.Append(cProcess);
					break;
				default:
					_sbBuffer.Append(cProcess);
					break;
			}
			return false;
		}
		//	Attributes
		private bool ProcessXml(char cProcess)
		{
			switch (cProcess)
			{
				case '>':
					if (BufferEndsWith('?'))
					{
						_charProcDelegate = ProcessText;
						_sbBuffer.Length -= 1;
						_strContent = GetBuffer(false);
						return true;
					}
					break;
				case ' ':
					// The first space ends the declaration name ("xml" in "<?xml version=...") and
					// is dropped; later spaces stay in the content.
					if (string.IsNullOrEmpty(_strName))
					{
						_strName = GetBuffer(true);
						return false;
					}
					break;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessComment(char cProcess)
		{
			if (cProcess == '>' && BufferEndsWith("--"))
			{
				_charProcDelegate = ProcessText;
				_sbBuffer.Length -= 2;
				_strContent = GetBuffer(false);
				_bTextCompactWS = true;
				return true;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessTag(char cProcess)
		{
			if (cProcess == '>')
			{
				_charProcDelegate = ProcessText;
				// "<img src=a />" buffers "src=a /"; the slash is removed and the trim leaves the
				// content "src=a" on a TagSingle element.
				if (BufferEndsWith('/'))
				{
					_structCurrent = StructureType.TagSingle;
					_sbBuffer.Length -= 1;
				}
				_strContent = GetBuffer(true);
				return true;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		//	Embedded
		private bool ProcessEmbedded(char cProcess)
		{
			switch (cProcess)
			{
				// Quote evasion	
				case '\'':
					_charProcDelegate = ProcessEmbeddedTextSingle;
					break;
				case '"':
					_charProcDelegate = ProcessEmbeddedTextDouble;
					break;
				case '(':
					_charProcDelegate = ProcessEmbeddedParameters;
					_intParamDepth = 1;
					break;
				// Close tag
				case '<':
					// The match state is -2 when idle, -1 just after '<', and 0 or more as the
					// count of token characters matched after "</". The position before '<' is
					// saved as the body's end for SourcePosition.
					_intExitTokenMatches = _intExitTokenMatches < 0 ? -1 : -2;
					_intDelayEndPositon = _intSourcePos - 1;
					break;
				case '/':
					if (_intExitTokenMatches == -1)
						_intExitTokenMatches = 0;
					else
					{
						_intExitTokenMatches = -2;
						_charProcDelegate = ProcessEmbeddedDirective;
					}
					break;
				case '>':
					// The buffer now ends with "</" plus the token, and the '>' is not yet
					// appended, so Length + 2 characters are removed; for "script" that is 8.
					if (_intExitTokenMatches >= _strBlockExitToken.Length)
					{
						_charProcDelegate = ProcessText;
						BufferRemove(_strBlockExitToken.Length + 2);
						_strContent = GetBuffer(true);
						return true;
					}
					_intExitTokenMatches = -2;
					break;
				// CDATA handling
				case '[':
					// After "<![CDATA[" nothing is read as a quote, a parenthesis or a close tag
					// until "]]>".
					if (BufferEndsWith("<![CDATA"))
						_charProcDelegate = ProcessCDATA;
					break;
				default:
					bool bTest = true;
					if (_intExitTokenMatches >= 0 && _intExitTokenMatches < _strBlockExitToken.Length && char.ToLower(cProcess) == _strBlockExitToken[_intExitTokenMatches])
					{
						_intExitTokenMatches++;
						bTest = false;
					}

					if (bTest)
						_intExitTokenMatches = -2;
					break;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessCDATA(char cProcess)
		{
			if (cProcess == '>')
				if (BufferEndsWith("]]"))
					_charProcDelegate = ProcessEmbedded;

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessEmbeddedTextSingle(char cProcess)
		{
			if (cProcess == '\'')
				if (!BufferEndsWith('\\') || BufferEndsWith(@"\\"))
					_charProcDelegate = _intParamDepth > 0 ? (ProcessCharDelegate)ProcessEmbeddedParameters : ProcessEmbedded;

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessEmbeddedTextDouble(char cProcess)
		{
			if (cProcess == '"')
				if (!BufferEndsWith('\\') || BufferEndsWith(@"\\"))
					_charProcDelegate = _intParamDepth > 0 ? (ProcessCharDelegate)ProcessEmbeddedParameters : ProcessEmbedded;

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessEmbeddedParameters(char cProcess)
		{
			switch (cProcess)
			{
				case '(':
					_intParamDepth++;
					break;
				case '\'':
					_charProcDelegate = ProcessEmbeddedTextSingle;
					break;
				case '"':
					_charProcDelegate = ProcessEmbeddedTextDouble;
					break;
				case ')':
					_intParamDepth--;
					if (_intParamDepth <= 0)
						_charProcDelegate = ProcessEmbedded;
					break;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessEmbeddedDirective(char cProcess)
		{
			// A '*' right after the slash starts a block comment, and a second '/' starts a line
			// comment; any other text is kept until the next unescaped '/'.
			switch (cProcess)
			{
				// Comment block
				case '*':
					if (BufferEndsWith('/'))
						_charProcDelegate = ProcessEmbeddedCommentBlock;
					break;
				// Comment line
				case '/':
					if (BufferEndsWith('/'))
						_charProcDelegate = ProcessEmbeddedCommentLine;
					else
					{
						// Check for escaped ending slash, \/
						if (!BufferEndsWith('\\') || BufferEndsWith(@"\\"))
							_charProcDelegate = ProcessEmbedded;
						if (BufferEndsWith('<'))
						{
							_intExitTokenMatches = 0;
							_intDelayEndPositon = _intSourcePos - 2;
						}
					}
					break;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessEmbeddedCommentLine(char cProcess)
		{
			switch (cProcess)
			{
				case '\n':
				case '\r':
					_charProcDelegate = ProcessEmbedded;
					break;
				case '/':
					// A "</" inside a line comment still starts close-tag matching, so "// x
					// </script>" ends the body.
					if (BufferEndsWith('<'))
					{
						_intExitTokenMatches = 0;
						_charProcDelegate = ProcessEmbedded;
					}
					break;
			}

			_sbBuffer.Append(cProcess);
			return false;
		}
		private bool ProcessEmbeddedCommentBlock(char cProcess)
		{
			if (cProcess == '/' && BufferEndsWith('*'))
				_charProcDelegate = ProcessEmbedded;

			_sbBuffer.Append(cProcess);
			return false;
		}

		//	Utilities
		private char ReadChar(TextReader textReader)
		{
			if (_intBufPos < _intBufFilled)
				return _acBuffer[_intBufPos++];

			_intBufPos = 0;
			_intBufFilled = textReader.Read(_acBuffer, 0, _acBuffer.Length);

			if (_intBufPos < _intBufFilled)
				return _acBuffer[_intBufPos++];

			return '\0';
		}
		private void ResetState()
		{
			_bDelayCloseText = false;
			_strName = _strContent = null;
		}
		//	Buffering
		private void DelayCloseText(int intDelayOffset)
		{
			// Drops the '<' and any run of '<' before it: "ab<" leaves "ab".
			BufferTrim('<');

			_strContent = GetBuffer(false);
			// This is set after GetBuffer has set -1, so the next character counts as 1 and the
			// first-character branch in ProcessName does not run again.
			_intCharCount = 0;
			if ( !string.IsNullOrEmpty( _strContent))
			{
				_bDelayCloseText = true;
				// With text "ab" at positions 1 and 2, '<' at 3 and 'p' at 4, this stores 2.
				_intDelayEndPositon = _intSourcePos - intDelayOffset;
			}
		}
		private void ClearBuffer()
		{
			_sbBuffer.Length = 0;
		}
		private string GetBuffer(bool bTrim)
		{
			string strResult = string.Empty;

			if (bTrim)
				BufferTrim(_acTrim);

			// A buffer holding one compacted space gives an empty string, so whitespace alone
			// between tags produces no text element.
			if (!BufferIsEmptyOrSpace())
				strResult = _sbBuffer.ToString();

			// Note, different to ClearBuffer()
			_sbBuffer.Length = 0;
			_intCharCount = -1;

			return strResult;
		}
		private bool BufferIsEmptyOrSpace()
		{
			// Empty, or just middle whitespace skipped
			if (_sbBuffer.Length == 0)
				return true;
			
			if (_sbBuffer.Length == 1 && _sbBuffer[0] == ' ')
				return true;
			
			return false;
		}
		private bool BufferStartsWith(char cTest)
		{
			return !(_sbBuffer.Length < 1 || _sbBuffer[0] != cTest);
		}
		private bool BufferEndsWith(char cTest)
		{
			int intIndex = _sbBuffer.Length - 1;

			return !(intIndex < 0 || _sbBuffer[intIndex] != cTest);
		}
		private bool BufferEndsWith(string strTest)
		{
			int intIndex = _sbBuffer.Length - strTest.Length;
			int	intMatch = 0;

			if (intIndex >= 0)
				while (intIndex < _sbBuffer.Length && intMatch < strTest.Length)
				{
					if (_sbBuffer[intIndex] != strTest[intMatch])
						return false;
					intIndex++;
					intMatch++;
				}

			return intMatch == strTest.Length;
		}
		private void BufferTrim(char cRemove)
		{
			if (_sbBuffer.Length == 0)
				return;

			int intIndex = _sbBuffer.Length - 1;
			for (; intIndex >= 0; intIndex--)
				if (_sbBuffer[intIndex] != cRemove)
					break;

			_sbBuffer.Length = intIndex + 1;
		}
		private void BufferTrim(char[] acRemove)
		{
			if (_sbBuffer.Length == 0)
				return;

			int intIndex = 0;
			for (; intIndex < _sbBuffer.Length; intIndex++)
				if (Array.IndexOf<char>(acRemove, _sbBuffer[intIndex]) == -1)
					break;

			_sbBuffer.Remove(0, intIndex);

			if (_sbBuffer.Length == 0)
				return;

			intIndex = _sbBuffer.Length - 1;
			for (; intIndex >= 0; intIndex--)
				if (Array.IndexOf<char>(acRemove, _sbBuffer[intIndex]) == -1)
					break;

			_sbBuffer.Remove(intIndex + 1, _sbBuffer.Length - intIndex - 1);
		}
		private void BufferRemove(int intCharCount)
		{
			_sbBuffer.Length = Math.Max( 0, _sbBuffer.Length - intCharCount);
		}
		private string BufferGetPart(char cRemove)
		{
			if (_sbBuffer.Length == 0)
				return string.Empty;

			int intIndex = _sbBuffer.Length - 1;
			for ( ; intIndex >= 0; intIndex--)
				if (_sbBuffer[intIndex] == cRemove)
					break;

			// Returns the text after the last occurrence of cRemove, or empty if it is absent: for
			// "a=b" and '=' it returns "b".
			return intIndex < 0 ? string.Empty : _sbBuffer.ToString(intIndex + 1, _sbBuffer.Length - intIndex - 1);
		}
		private bool IsValidTagStart(char cProcess)
		{
			if (char.IsLetter(cProcess))
				return true;
			if (cProcess == '_')
				return true;
			if (cProcess == ':')
				return true;
			return false;
		}
		//	Operation
		private readonly char[] _acBuffer = new char[64];
		private readonly StringBuilder _sbBuffer = new StringBuilder();

		private int _intSourcePos;
		private int _intElementCount;
		private int _intBufPos;
		private int _intBufFilled;
		private int _intCharCount = -1;
		private int _intDelayEndPositon = -1;

		private ProcessCharDelegate _charProcDelegate;

		private bool _bDelayCloseText;
		private bool _bTextCompactWS = true;
		private StructureType _structCurrent = StructureType.Text;
		private string _strName;
		private string _strContent;

		private readonly char[] _acTrim = new char[] { ' ', '\t', '\n', '\r' };
		private string _strBlockExitToken = string.Empty;
		private int _intExitTokenMatches = -2;
		private int _intParamDepth = -1;
	}
}
