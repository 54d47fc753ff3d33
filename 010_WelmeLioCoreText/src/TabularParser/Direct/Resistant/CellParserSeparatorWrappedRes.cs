using System.Collections.Generic;
using System.IO;
using System.Text;

using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.TabularParser.Direct.Resistant
{
	/// <summary>
	/// Tolerant wrapped-cell parser built as a state machine. The current state is a delegate.
	/// State lives in fields, so one instance must not run two enumerations at once.
	/// </summary>
	public class CellParserSeparatorWrappedRes : CellParserSeparator
	{
		public CellParserSeparatorWrappedRes(Details.DelimeterSet tokenSet) : base(tokenSet)
		{
		}

		#region ICellParser

		public override IEnumerable<string> ProcessCells(TextReader textReader)
		{
			// Resetting the buffer and state lets an instance be reused for a new reader.
			_intBufPos = 0;
			_intBufFilled = 0;
			_sbCell.Length = 0;
			_sbPending.Length = 0;
			_intOpenCount = 0;
			_intCloseCount = 0;
			_intCellCount = 0;
			_bCloseRecord = false;
			_charProcDelegate = StateOpen;
			
			// The loop ends when a read fills nothing. ReadChar then returns '\0', which is
			// skipped like any null.
			for (char c = ReadChar(textReader); _intBufFilled > 0; c = ReadChar(textReader))
			{
				// A state returns true when a cell is complete. Cell state is then cleared and the
				// machine goes back to StateOpen.
				if ((c == '\0') || !_charProcDelegate.Invoke(c))
					continue;

				yield return _sbCell.ToString();
				_sbCell.Length = 0;
				_sbPending.Length = 0;
				_intOpenCount = 0;
				_intCloseCount = 0;
				_intCellCount++;
				// A record close yields the last cell first, then the null record marker.
				if (_bCloseRecord)
				{
					_bCloseRecord = false;
					yield return null;
					_intCellCount = 0;
				}
				_charProcDelegate = StateOpen;
			}

			// Handle end of buffer.
			if (_sbCell.Length > 0 || _intCellCount > 0)
			{
				yield return _sbCell.ToString();
				_sbCell.Length = 0;
				_intCellCount++;
			}

			if (_intCellCount > 0)
				yield return null;

			ProcessEndOfFile();
		}

		// -- Nested types -- //

		#region Nested delegate

		/// <summary>Character processing function.</summary>
		private delegate bool ProcessCharDelegate(char cProcess);

		#endregion

		// -- Fields -- //

		#region Private character processing methods

		/// <summary>Count='0', Handles opening of cell.</summary>
		private bool StateOpen(char cProcess)
		{
			// Cell Separator.
			if (cProcess == Tokens.FieldSeparate)
			{
				ResetRowCRNL();

				// Process Cell.
				return (true);
			}

			// Quote open.
			if (cProcess == Tokens.FieldOpen)
			{
				// Text gathered before the open quote stays at the front of the cell.
				_charProcDelegate = StateInCell;
				_intOpenCount++;
			}
			else if (ProcessRowCRNL(cProcess, out bool bRecordClose))
			{
				if (bRecordClose) // No state change.
				{
					// Process Content.
					_bCloseRecord = true;
					return (true);
				}
			}

			// Non-meaningful non-whitespace. LEAVE win(no whitespace), NOT LEAVE excel (preserved).
			else
				_sbCell.Append(cProcess);

			return (false);
		}

		/// <summary>Count='1', Handles opening of an in wraped cell.</summary>
		private bool StateInCell(char cProcess)
		{
			if (cProcess == Tokens.FieldClose)
			{
				_sbPending.Append(cProcess);
				_charProcDelegate = StateClosingCell;
				_intCloseCount++;
				return (false);
			}

			// Check for odd close pattern, quote in cell.
			// win(not applied), excel legacy patterns (applied).
			if ((cProcess == Tokens.FieldSeparate) && _sbCell.EndsWith(Tokens.FieldClose) && (_intCloseCount % 2 == 1))
			{
				ResetRowCRNL();

				// Process Cell.
				return (true);
			}

			ProcessCellCRNL(cProcess);

			_sbCell.Append(cProcess);
			return (false);
		}

		/// <summary>
		/// Count='2'+, Handles closing of wraped cell, processes on
		///   doubled quote, resumes on content.
		/// </summary>
		private bool StateClosingCell(char cProcess)
		{
			if (cProcess == Tokens.FieldSeparate)
			{
				ResetRowCRNL();

				// Process Cell.
				return (true);
			}
			else if (cProcess == Tokens.FieldClose)
			{
				// Pending starts with the close character. If nothing came between the two closes,
				// the pair is an escaped quote and one close is kept in the cell.
				if (_sbPending.EndsWith(Tokens.FieldClose))
				{
					_sbCell.Append(_sbPending);
					_sbPending.Length = 0;

					// State change without char.
					_charProcDelegate = StateInCell;
				}
				else
				{
					// Whitespace sat between the closes. It is put back, and the second close
					// reopens nothing.
					_sbCell.Append(_sbPending);
					_sbPending.Length = 0;

					// State change without char.
					_charProcDelegate = StateOpen;
				}
				_intCloseCount++;
			}
			else if (ProcessRowCRNL(cProcess, out bool bRecordClose))
			{
				if (bRecordClose) // No state change.
				{
					// Process Content.
					_bCloseRecord = true;
					return (true);
				}
			}

			// // Non-meaningful non-whitespace, in between quote site.
			// Save till we confirm putting it back or 'ditch it'.
			// Alternatively shift behaviour back to legacy is supported.
			// Source shows defect across excel and apache, conflict spec.
			// See quoted-strings-copy.csv where the legacy handling
			//  will product desired results no matter the tool being used.
			// win(no whitespace), win legacy (whitespace put back),
			// win alternative (preserved), excel (preserved).
			else if (cProcess == '\t' || cProcess == ' ')
				_sbPending.Append(cProcess);
			else
			{
				_sbCell.Append(_sbPending);
				_sbPending.Length = 0;
				_sbCell.Append(cProcess);

				// State change without char.
				_charProcDelegate = StateInCell;
			}
			return (false);
		}

		#endregion

		#region Character processing

		private char ReadChar(TextReader textReader)
		{
			// Quick buffered access.
			if (_intBufPos < _intBufFilled)
				return (_acBuffer[_intBufPos++]);

			// Fill the buffer.
			_intBufPos = 0;
			// Refills 64 characters at a time. A zero fill ends the main loop.
			_intBufFilled = textReader.Read(_acBuffer, 0, _acBuffer.Length);
			if (_intBufPos < _intBufFilled)
				return (_acBuffer[_intBufPos++]);
			return ('\0');
		}

		#endregion

		#region Private fields

		private readonly char[] _acBuffer = new char[64];
		private int _intBufPos;
		private int _intBufFilled;

		private readonly StringBuilder _sbCell = new StringBuilder();
		private readonly StringBuilder _sbPending = new StringBuilder();
		private ProcessCharDelegate _charProcDelegate;
		private int _intOpenCount;
		private int _intCloseCount;
		private int _intCellCount;
		private bool _bCloseRecord;
		#endregion
	}
	#endregion
}
