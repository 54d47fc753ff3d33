using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;
using WelmeLio.Core.TextTable.Shared;

namespace WelmeLio.Core.DynamicTable.DataOperation.Input
{
	/// <summary>
	/// Reads delimited or fixed-width text lines as a data source
	/// </summary>
	public class CSVReader : DynamicTable.Interfaces.IDataSource, IDisposable
	{
		private bool _bDisposed;
		private readonly bool _bFirstLineHeader;

		private string _strSourceName = string.Empty;
		/// <summary>
		/// Starts at -1, so after the first FetchNext the value is 0, a zero-based count of data
		/// lines.
		/// </summary>
		private int _nLineNumber = -1;

		private TextReader _textReader;
		private readonly LineParser _lineParser;
		private readonly IEnumerator<List<string>> _enumLines;

		/// <summary>
		/// Set when the first line was read only to count columns, so that the next read returns
		/// that same line as data instead of losing it.
		/// </summary>
		private bool _bSkipNextRead;
		private List<string> _astrCurrentLine;

		private const int BUFFER_SIZE = 64 * 1024;

		/// <summary>
		/// Initializes a new instance of the <see cref="CSVReader"/> class.
		/// </summary>
		/// <param name="strFileName">Name of the STR file.</param>
		/// <param name="encFile">The encoding of the file.</param>
		/// <param name="tokenSet">The delimiters.</param>
		/// <param name="bFirstLineHeader">if set to <c>true</c> [b first line header].</param>
		/// <param name="maxCellSize">Maximum size of the cell.</param>
		public CSVReader(string strFileName, Encoding encFile, DelimeterSet tokenSet,
			bool bFirstLineHeader, int maxCellSize)
			: this(new StreamReader(CreateOpenStream(strFileName), encFile, false, BUFFER_SIZE),
			new LineParser(tokenSet, maxCellSize), bFirstLineHeader)
		{
			_strSourceName = strFileName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CSVReader"/> class.
		/// </summary>
		/// <param name="strFileName">Name of the STR file.</param>
		/// <param name="encFile">The encoding of the file.</param>
		/// <param name="tokenSet">The delimiters.</param>
		/// <param name="bFirstLineHeader">if set to <c>true</c> [b first line header].</param>
		public CSVReader(string strFileName, Encoding encFile, DelimeterSet tokenSet,
			bool bFirstLineHeader)
			: this(new StreamReader(CreateOpenStream(strFileName), encFile, false, BUFFER_SIZE),
			new LineParser(tokenSet), bFirstLineHeader)
		{
			_strSourceName = strFileName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CSVReader"/> class.
		/// </summary>
		/// <param name="textReader">The loader.</param>
		/// <param name="tokenSet">The delimiters.</param>
		/// <param name="bFirstLineHeader">if set to <c>true</c> [b first line header].</param>
		/// <param name="maxCellSize">Maximum size of the cell.</param>
		public CSVReader(TextReader textReader, DelimeterSet tokenSet, bool bFirstLineHeader, int maxCellSize)
			: this(textReader, new LineParser(tokenSet, maxCellSize), bFirstLineHeader)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CSVReader"/> class.
		/// </summary>
		/// <param name="textReader">The text reader.</param>
		/// <param name="enumColumnPositions">The columnPositions.</param>
		/// <param name="bFirstLineHeader">if set to <c>true</c> [b first line header].</param>
		public CSVReader(TextReader textReader, IEnumerable<int> enumColumnPositions, bool bFirstLineHeader)
			: this(textReader, new LineParser(enumColumnPositions), bFirstLineHeader)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CSVReader"/> class.
		/// </summary>
		/// <param name="textReader">The loader.</param>
		/// <param name="lineParser">The line parser.</param>
		/// <param name="bFirstLineHeader">if set to <c>true</c> [b first line header].</param>
		private CSVReader(TextReader textReader, LineParser lineParser, bool bFirstLineHeader)
		{
			_bFirstLineHeader = bFirstLineHeader;

			_textReader = textReader;
			_lineParser = lineParser;
			// Lines are parsed lazily; nothing is read from the source until the first MoveNext.
			_enumLines = _lineParser.ParseLines(_textReader).GetEnumerator();
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			DisposeObject(true);
			GC.SuppressFinalize(this);
		}

		#region Actual dispose procedure

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="bDisposing">if set to <c>true</c> [b disposing].</param>
		protected virtual void DisposeObject(bool bDisposing)
		{
			if (!_bDisposed)
			{
				if (bDisposing && _textReader != null)
				{
					_textReader.Dispose();
					_textReader = null;
				}
			}
			// Marked as disposed even on the finalizer path, where the reader is not touched.
			_bDisposed = true;
		}

		#endregion

		#region Expose _bDisposed field to derived objects

		/// <summary>
		/// Gets a value indicating whether this instance has been disposed.
		/// </summary>
		protected bool Disposed
		{
			get{return _bDisposed;}
		}

		/// <summary>
		/// Throws if this instance has been disposed.
		/// </summary>
		protected void _CheckDisposed()
		{
			if (_bDisposed) throw new ObjectDisposedException(GetType().FullName);
		}

		#endregion

		/// <summary>
		/// Finalises an instance of the <see cref="CSVReader"/> class.
		/// </summary>
		~CSVReader()
		{
			DisposeObject(false);
		}

		#endregion

		/// <summary>
		/// Closes this instance.
		/// </summary>
		public void Close()
		{
			Dispose();
		}

		/// <summary>
		/// Gets the name of the source.
		/// </summary>
		/// <value>The name of the source.</value>
		public string SourceName
		{
			get { return _strSourceName; }
		}

		/// <summary>
		/// Whether we parse out first line as the headers
		/// </summary>
		public bool FirstLineHeader
		{
			get { return _bFirstLineHeader; }
		}

		/// <summary>
		/// Gets the line number.
		/// </summary>
		/// <value>The line number.</value>
		public int LineNumber
		{
			get { return _nLineNumber; }
		}

		/// <summary>
		/// Gets the encoding.
		/// </summary>
		/// <value>The encoding.</value>
		public Encoding Encoding
		{
			get
			{
				StreamReader sr;

				sr = _textReader as StreamReader;

				if (sr != null)
				{
					return sr.CurrentEncoding;
				}
				else
				{
					// A reader that is not a StreamReader exposes no encoding, so the system
					// default is reported instead.
					return Encoding.Default;
				}
			}
		}

		/// <summary>
		/// Estimates the type of the line breaks.
		/// </summary>
		/// <param name="formatRow">The format row.</param>
		/// <param name="formatCell">The format cell.</param>
		public bool EstimateLineBreaks(out LineBreak.Format formatRow, out LineBreak.Format formatCell)
		{
			ICellParserLine cpLine;

			cpLine = _lineParser.CellParser as ICellParserLine;
			formatRow = LineBreak.Format.CRNL;
			formatCell = LineBreak.Format.CRNL;

			if (cpLine != null)
			{
				// The more common character decides the format. With equal counts the format stays
				// None.
				if (cpLine.RowCRCount != cpLine.RowNLCount)
				{
					if (cpLine.RowNLCount > cpLine.RowCRCount)
					{
						formatRow = LineBreak.Format.NL;
					}
					else
					{
						formatRow = LineBreak.Format.CR;
					}
				}

				if (cpLine.CellCRCount != cpLine.CellNLCount)
				{
					if (cpLine.CellNLCount > cpLine.CellCRCount)
					{
						formatCell = LineBreak.Format.NL;
					}
					else
					{
						formatCell = LineBreak.Format.CR;
					}
				}
				else if (cpLine.CellNLCount == 0)
				{
					formatCell = formatRow;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a value indicating whether [had trailing line break].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [had trailing line break]; otherwise, <c>false</c>.
		/// </value>
		public bool HadTrailingLine
		{
			get
			{
				ICellParserLine cpLine;

				cpLine = _lineParser.CellParser as ICellParserLine;

				return cpLine != null && cpLine.TrailingLine;
			}
		}

		/// <summary>
		/// Loads the header.
		/// </summary>
		public ColumnCollection FetchHeader(Column colNewTemplate)
		{
			ColumnCollection colHeader;

			_CheckDisposed();

			// DO NOT DISPOSE colHeader!!!
			// Will either be used to initialise a new table schema or be disposed 
			// if not needed.
			colHeader = new ColumnCollection();

			FillHeader(colHeader, colNewTemplate);

			return colHeader;
		}

		/// <summary>
		/// Skips the next.
		/// </summary>
		public bool SkipNext()
		{
			_CheckDisposed();

			if (ReadNextLine())
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fetches the header.
		/// </summary>
		public List<string> FetchHeader()
		{
			_CheckDisposed();

			// Skips lines whose fields are all null or empty, and returns null if no line has
			// content.
			while (ReadNextLine())
			{
				if (IsLineValid(_astrCurrentLine))
				{
					return _astrCurrentLine;
				}
			}

			return null;
		}

		/// <summary>
		/// Reads next.
		/// </summary>
		public List<string> FetchNext()
		{
			_CheckDisposed();

			if (ReadNextLine())
			{
				_nLineNumber++;
				return _astrCurrentLine;
			}

			return null;
		}

		/// <summary>
		/// Updates the name of the source.
		/// </summary>
		/// <param name="strSourceName">Name of the STR source.</param>
		public void UpdateSourceName(string strSourceName)
		{
			_strSourceName = strSourceName;
		}

		/// <summary>
		/// Creates the open stream.
		/// </summary>
		/// <param name="strFileName">Name of the STR file.</param>
		private static Stream CreateOpenStream(string strFileName)
		{
			// Will have exception if the file has not be found
			return new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Figures out the headers used to load this CSV
		/// </summary>
		/// <param name="rccHeader">The RCC header.</param>
		/// <param name="colNewTemplate">The template for new columns.</param>
		private void FillHeader(ColumnCollection rccHeader, Column colNewTemplate)
		{
			bool bFound;

			bFound = false;

			if (_bFirstLineHeader)
			{
				// Find the first real line
				while (!bFound && ReadNextLine())
				{
					if (IsLineValid(_astrCurrentLine))
					{
						bFound = ProcessDataHeader(_astrCurrentLine, rccHeader, colNewTemplate);
					}
				}
			}
			else
			{
				// Without a header line the first line only gives the column count
				bFound = ReadNextLine() && ProcessDataHeader(_astrCurrentLine, rccHeader, colNewTemplate);
			}

			// Only a header-less first line is replayed as data. A header line is consumed.
			_bSkipNextRead = bFound && !_bFirstLineHeader;
		}

		/// <summary>
		/// Processes the data header.
		/// </summary>
		/// <param name="astrFields">The aStr fields.</param>
		/// <param name="rccHeader">The RCC header.</param>
		/// <param name="colNewTemplate">The template for new columns.</param>
		private bool ProcessDataHeader(List<string> astrFields, ColumnCollection rccHeader, Column colNewTemplate)
		{
			string strName;

			strName = string.Empty;

			for (int nIndex = 0; nIndex < astrFields.Count; nIndex++)
			{
				// Without a header, every column gets an empty name. The name is cleaned only when
				// it comes from a header line.
				if (_bFirstLineHeader)
				{
					strName = WelmeLio.Core.DynamicTable.ReportSource.Column.CleanName(
						astrFields[nIndex], 3);
				}

				rccHeader.AddCopy(strName, colNewTemplate);
			}

			return rccHeader.Count > 0;
		}

		/// <summary>
		/// Move to the next line of output
		/// </summary>
		private bool ReadNextLine()
		{
			// Returns the current line again without advancing the parser.
			if (_bSkipNextRead)
			{
				_bSkipNextRead = false;
				return true;
			}

			if (_enumLines.MoveNext())
			{
				_astrCurrentLine = _enumLines.Current;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether [is line valid] [the specified enum string fields].
		/// </summary>
		/// <param name="enumFields">The enum string fields.</param>
		/// <returns>
		/// 	<c>true</c> if [is line valid] [the specified enum string fields]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsLineValid(IEnumerable<string> enumFields)
		{
			return enumFields.Any(strField =>
			{
				return !string.IsNullOrEmpty(strField);
			});
		}
	}
}
