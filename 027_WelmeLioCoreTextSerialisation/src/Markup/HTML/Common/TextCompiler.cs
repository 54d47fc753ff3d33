namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{
	using System;
	using System.Text;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Class used for compiling text output with formatting
	/// </summary>
	public class TextCompiler
	{
		#region Private Members

		private StringBuilder _sbOutputBuffer;

		private bool _bDecodeInput;
		private bool _bEncodeOutput;

		private bool _bFormatOutput = true;

		private int _nIndent;

		private int _nCurrentWidth;
		/// <summary>
		/// Wrapping threshold in characters; indent tabs are not counted in the running width.
		/// </summary>
		private int _nLineWidth = 80;
		/// <summary>
		/// Whether a space is due before the next word; it carries across WriteText calls so split
		/// text joins correctly.
		/// </summary>
		private bool _bAddSpace = true;

		private readonly char[] _acSpace = new char[] { ' ' };
		#endregion

		#region Constructor
		/// <summary>
		/// Default constructor
		/// </summary>
		public TextCompiler()
		{
		}
		#endregion

		#region Public Output Interface

		/// <summary>
		/// Gets or sets the size of the output line before cutting
		/// </summary>
		public int LineWidth
		{
			get { return _nLineWidth; }
			set { _nLineWidth = value; }
		}

		/// <summary>
		/// Get or sets whether to decode HTML input before compiling
		/// </summary>
		public bool DecodeInput
		{
			get { return _bDecodeInput; }
			set { _bDecodeInput = value; }
		}

		/// <summary>
		/// Get or sets whether to encode HTML output when compiling
		/// </summary>
		public bool EncodeOutput
		{
			get { return _bEncodeOutput; }
			set { _bEncodeOutput = value; }
		}

		/// <summary>
		/// Gets or sets whether to format output
		/// If false, output will match input (useful for debugging)
		/// </summary>
		public bool FormatOutput
		{
			get { return _bFormatOutput; }
			set { _bFormatOutput = value; }
		}

		/// <summary>
		/// Gets the number of characters in current compilation
		/// </summary>
		public int Length
		{
			get { return _sbOutputBuffer != null ? _sbOutputBuffer.Length : 0; }
		}

		/// <summary>
		/// Gets or sets the indent of the next written line
		/// </summary>
		public int Indent
		{
			get { return _nIndent; }
			set { _nIndent = value; }
		}

		/// <summary>
		/// Adds a literal text block to the output
		/// </summary>
		/// <param name="strAddition">String to add</param>
		/// <returns>Length of output</returns>
		public int WriteText(string strAddition)
		{
			OutputBuffer_Ensure();
			return _bFormatOutput ? Add_TextBlock(strAddition) : Add_Unchanged(strAddition);
		}

		/// <summary>
		/// Adds a complete tag as a word in the output stream
		/// </summary>
		/// <param name="strTag">Tag to add</param>
		/// <returns>Length of output</returns>
		public int WriteInline(string strTag)
		{
			OutputBuffer_Ensure();
			return Add_Word(strTag, false);
		}

		/// <summary>
		/// Closes the current compile operation and returns the output.
		/// </summary>
		/// <returns>Compiled output</returns>
		public string Compile()
		{
			return OutputBuffer_Close();
		}

		#endregion
		#region Private Add Methods

		int Add_TextBlock(string strAddition)
		{
			if (string.IsNullOrEmpty(strAddition)) return 0;
			if (_bDecodeInput) strAddition = HTMLText.HtmlDecode(strAddition);
			int intLength = _sbOutputBuffer.Length;
			// Splits on the space character only; a run of spaces yields empty entries that
			// Add_Word skips, so runs collapse into one space.
			string[] asWords = strAddition.Split(_acSpace);
			if (asWords.Length > 0)
			{
				int n;
				string strWord;
				// A leading space in the input keeps a space before the first word, even one
				// joined to earlier output.
				_bAddSpace = _bAddSpace || string.IsNullOrEmpty(asWords[0]);
				for (n = 0; n < asWords.Length; n++)
				{
					strWord = asWords[n];
					if (Add_Word(strWord, _bEncodeOutput) > 0) _bAddSpace = true;
				}
				// A trailing space makes the next call's first word start after a space; n equals
				// the array length here.
				_bAddSpace = string.IsNullOrEmpty(asWords[n - 1]);
			}
			return _sbOutputBuffer.Length - intLength;
		}

		#region Newline Regex
		/// <summary>
		/// Matches CRLF, a lone CR, or a lone LF, so each line ending style splits once; every line
		/// is then rejoined with CRLF and re-indented.
		/// </summary>
		private readonly Regex _reNewline = new Regex(@"\r\n|\r(?!\n)|(?<!\r)\n|^\n|\r$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		#endregion

		private int Add_Unchanged(string strAddition)
		{
			if (string.IsNullOrEmpty(strAddition)) return 0;
			int intLength = _sbOutputBuffer.Length;
			string[] asLines = _reNewline.Split(strAddition);
			{
				string strLine;
				for (int n = 0; n < asLines.Length; n++)
				{
					strLine = asLines[n];
					// CRLF goes only between lines, so a fresh buffer does not open with a blank
					// line.
					if (_sbOutputBuffer.Length > 0) _sbOutputBuffer.Append("\r\n");
					_sbOutputBuffer.Append('\t', _nIndent);
					_sbOutputBuffer.Append(strLine);
				}
			}
			return _sbOutputBuffer.Length - intLength;
		}

		private int Add_Word(string strWord, bool bEncode)
		{
			if (string.IsNullOrEmpty(strWord)) return 0;
			int intLength = _sbOutputBuffer.Length;
			if (_sbOutputBuffer.Length == 0) _sbOutputBuffer.Append('\t', _nIndent);
			else if (_bAddSpace && (_nCurrentWidth > 0))
			{ // We don't have to attach these
				// A word that would pass LineWidth goes to a new indented line instead of after a
				// space; a word longer than the width is still written whole.
				if ((_nCurrentWidth + strWord.Length) > _nLineWidth)
				{ // Trim long lines
					_sbOutputBuffer.Append("\r\n");
					_sbOutputBuffer.Append('\t', _nIndent);
					_nCurrentWidth = 0;
				}
				else
				{
					_sbOutputBuffer.Append(" ");
					_nCurrentWidth++;
				}
			}
			// Width counts the unencoded word, so encoded entities can make real lines longer than
			// LineWidth.
			_sbOutputBuffer.Append(bEncode ? HTMLText.HtmlEncode(strWord) : strWord);
			_nCurrentWidth += strWord.Length;
			_bAddSpace = false;
			return _sbOutputBuffer.Length - intLength;
		}
		#endregion
		#region Output Naming

		private void OutputBuffer_Ensure()
		{
			if (_sbOutputBuffer == null)
			{
				_sbOutputBuffer = new StringBuilder();
			}
		}

		private string OutputBuffer_Close()
		{
			string strOutput = string.Empty;
			if (_sbOutputBuffer != null)
			{
				strOutput = _sbOutputBuffer.ToString();
				_sbOutputBuffer.Length = 0;
				// Dropping the buffer lets the next write start a fresh compile with the indent at
				// the front.
				_sbOutputBuffer = null;
			}
			_nCurrentWidth = 0;
			return strOutput;
		}

		#endregion
	}
}
