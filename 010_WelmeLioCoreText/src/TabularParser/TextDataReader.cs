using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using WelmeLio.Core.Text.TabularParser.Details;
using WelmeLio.Core.Text.TabularParser.Interface;

namespace WelmeLio.Core.Text.TabularParser
{
	/// <summary>
	/// Reads a tabular text (CSV) row by row through a cell parser, which ends each line with a
	/// null cell. With a header the first line names the columns; without one the columns are
	/// numbered and the first line is the first row.
	/// </summary>
	public class TextDataReader : IDisposable
	{
		#region Constructors

		public TextDataReader(string strFileName, ICellParser cellParser, bool bHasHeader)
			: this(new StreamReader(strFileName, Encoding.Default, true, 65536), cellParser, bHasHeader)
		{
		}

		public TextDataReader(TextReader textReader, ICellParser cellParser)
			: this(textReader, cellParser, false)
		{
		}

		public TextDataReader(TextReader textReader, ICellParser cellParser, bool bHasHeader)
		{
			// Parsing is lazy, so nothing is read until the header or a row is first needed.
			_textReader = textReader;
			_cellParser = cellParser;
			_bHasHeader = bHasHeader;
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			if (!_bDisposed && _textReader != null)
			{
				_textReader.Dispose();
				_textReader = null;
			}
			_bDisposed = true;
		}

		#endregion

		#region Public properties

		/// <summary>Column headers, read or numbered from the first line.</summary>
		public HeaderCollection Headers
		{
			get
			{
				EnsureHeader();
				return _hcHeaders;
			}
		}

		/// <summary>Value of the current line at the nth column.</summary>
		public string this[int nColumn] { get { return GetValue(nColumn); } }

		/// <summary>Number of cells in the current line, or of the headers before the first Read.</summary>
		public int FieldCount
		{
			get
			{
				if (_lstCurrentLine != null && !_bLinePending)
					return _lstCurrentLine.Count;
				EnsureHeader();
				return _hcHeaders.Count;
			}
		}

		/// <summary>Zero-based number of the current data line, -1 before the first Read.</summary>
		public int LineNumber { get { return _intLineNumber; } }

		/// <summary>True when the text ended with a line break after the last row.</summary>
		public bool HadTrailingLine
		{
			get { return (_cellParser as ICellParserLine)?.TrailingLine ?? false; }
		}

		#endregion

		#region Read operations

		/// <summary>Reads the next line; false once the end of the text has been reached.</summary>
		public bool Read()
		{
			EnsureHeader();
			if (_bLinePending)
				_bLinePending = false;
			else if (!ReadNextLine())
				return false;

			_intLineNumber++;
			return true;
		}

		public string GetValue(int nColumn)
		{
			return _lstCurrentLine[nColumn];
		}

		/// <summary>Values of the current line.</summary>
		public List<string> GetValues()
		{
			return _lstCurrentLine;
		}

		#endregion

		#region Private methods

		private void EnsureHeader()
		{
			if (_hcHeaders != null)
				return;
			if (_bDisposed)
				throw new ObjectDisposedException(GetType().FullName);

			_enumCells = _cellParser.ProcessCells(_textReader).GetEnumerator();
			if (!ReadNextLine())
			{
				_hcHeaders = new HeaderCollection(this, 0);
			}
			else if (_bHasHeader)
			{
				_hcHeaders = new HeaderCollection(this, _lstCurrentLine);
				_lstCurrentLine = null;
			}
			else
			{
				_hcHeaders = new HeaderCollection(this, _lstCurrentLine.Count);
				_bLinePending = true;
			}
		}

		/// <summary>Collects cells up to the null that closes a line.</summary>
		private bool ReadNextLine()
		{
			var lstLine = new List<string>();
			while (_enumCells.MoveNext())
			{
				if (_enumCells.Current == null)
				{
					_lstCurrentLine = lstLine;
					return true;
				}
				lstLine.Add(_enumCells.Current);
			}
			return false;
		}

		#endregion

		#region Private fields

		private bool _bDisposed;
		private TextReader _textReader;
		private readonly ICellParser _cellParser;
		private readonly bool _bHasHeader;
		private IEnumerator<string> _enumCells;
		private HeaderCollection _hcHeaders;
		private List<string> _lstCurrentLine;
		private bool _bLinePending;
		private int _intLineNumber = -1;

		#endregion
	}
}
