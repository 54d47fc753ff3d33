using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using WelmeLio.Core.Text.TabularParser.Interface;

namespace WelmeLio.Core.Text.TabularParser.Direct
{
	/// <summary>
	/// Base parser that keeps CR/NL counters for row and cell breaks. The counters are never reset,
	/// so they accumulate across calls on one instance.
	/// </summary>
	public abstract class CellParser : ICellParserLine
	{
		/// <summary>Constructor.</summary>
		protected CellParser()
		{
		}

		#region ICellParserLine

		public int RowCRCount { get { return _intRowCRCount; } }

		public int RowNLCount { get { return _intRowNLCount; } }

		public int CellCRCount { get { return _intCellCRCount; } }

		public int CellNLCount { get { return _intCellNLCount; } }

		public bool TrailingLine { get { return _bTrailingLine; } }

		#endregion

		#region ICellParser

		public abstract IEnumerable<string> ProcessCells(TextReader textReader);

		#endregion

		// -- Utility methods -- //

		#region string Parser

		/// <summary>Process an in-memory text.</summary>
		public IEnumerable<string> ProcessCells(string stringSource)
		{
			// Enumeration is lazy. The reader is disposed when enumeration completes or the
			// enumerator is disposed.
			using (StringReader stringReader = new StringReader(stringSource))
			{
				foreach (var astr in ProcessCells(stringReader))
					yield return astr;
			}
		}

		#endregion

		// -- Utility methods -- //

		#region Cell Row Process

		/// <summary>Adjust Cell NL, CR counters.</summary>
		protected void ProcessCellCRNL(char cProcess)
		{
			switch (cProcess)
			{
				// NL
				case '\n':
					_intCellNLCount++;
					break;
					
				// CR
				case '\r':
					_intCellCRCount++;
					break;
			}
		}

		/// <summary>Adjust Row NL, CR counters.</summary>
		protected bool ProcessRowCRNL(char cProcess, out bool bValid)
		{
			// Returns true for any CR or NL; bValid says whether that break closes a record. A
			// pair of differing breaks counts as one: "\r\n\r\n" closes on each \r only. Repeated
			// same breaks each close: "\n\n" gives two records, the second empty.
			bValid = false;

			switch (cProcess)
			{
				case '\r':
				case '\n':
					if (cProcess == '\r')
						_intRowCRCount++;
					else
						_intRowNLCount++;

					if (_cLastCRNL == '\0')
					{
						bValid = true;
						// The first break of a series always closes a record and starts a fresh
						// pairing.
						_bAlt = false;
					}

					// Process both same or alternating.
					else if ((_cLastCRNL == cProcess) || _bAlt)
					{
						bValid = true;
						_bAlt = false;
					}
					else
						_bAlt = true;

					_cLastCRNL = cProcess;
					return (true);

				// Not Row NL, CR.
				default:
					// Any other character ends the break series, so the next break closes a record
					// again.
					_cLastCRNL = '\0';
					break;
			}
			return (false);
		}

		/// <summary>Used to reset the series after a stand alone.</summary>
		protected void ResetRowCRNL()
		{
			_cLastCRNL = '\0';
		}

		#endregion

		#region Protected methods

		/// <summary>Sets up for end of file processing.</summary>
		protected void ProcessEndOfFile()
		{
			// If some unprocessed, return one.
			_bTrailingLine = _cLastCRNL != '\0';
		}

		#endregion

		#region Private fields

		private char _cLastCRNL = '\0';
		private bool _bAlt = false;
		private int _intRowNLCount = 0;
		private int _intRowCRCount = 0;
		private int _intCellNLCount = 0;
		private int _intCellCRCount = 0;
		private bool _bTrailingLine = false;

		#endregion
	}
}
