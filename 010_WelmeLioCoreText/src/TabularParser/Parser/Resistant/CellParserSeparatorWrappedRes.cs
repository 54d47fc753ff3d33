/*
 * Splits text from a reader into cells one character at a time, using a small state machine whose
 * current state is held in a delegate: outside a wrapped cell, inside one, and just after a close
 * token. Each state returns true when a cell is complete. ProcessCells then yields the cell,
 * clears the per-cell buffers and counters, and yields null after the last cell of a record.
 * Characters arrive through a 64-char buffer that is refilled from the reader. Whitespace after a
 * close token is held in a pending buffer until the next character shows whether that close ended
 * the cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using WelmeLio.Core.Text.Extensions;






namespace WelmeLio.Core.Text.TabularParser.Parser.Resistant {
   public class CellParserSeparatorWrappedRes : CellParserSeparator {










      delegate bool ProcessCharDelegate(char cProcess);

      Int32 _intBufPos;
      Int32 _intBufFilled;
      readonly Char[] _acBuffer= new Char[64];
      ProcessCharDelegate _charProcDelegate;
      readonly StringBuilder _sbCell= new StringBuilder();
      readonly StringBuilder _sbPending= new StringBuilder();
      Int32 _intOpenCount;
      Int32 _intCloseCount;
      /// <summary>
      /// Counts the cells yielded in the current record, which decides whether end of input still
      /// needs a closing null.
      /// </summary>
      Int32 _intCellCount;
      Boolean _bCloseRecord;

      public CellParserSeparatorWrappedRes(TokenSet tokenSet)
         : base(tokenSet) { }

      /// <summary>
      /// The loop ends when a refill reads no characters; a '\0' character is never passed to a
      /// state. After the loop, leftover text becomes a last cell, and a final null closes the
      /// record only if it holds any cells.
      /// </summary>
      public override IEnumerable<String> ProcessCells(TextReader textReader) {
         _intBufPos= 0;
         _intBufFilled= 0;
         _charProcDelegate= StateOpen;
         Char cProcess= ReadChar(textReader);
         while(_intBufFilled > 0) {
            if(cProcess != '\0') {
               if(_charProcDelegate(cProcess)) {
                  yield return _sbCell.ToString();
                  _sbCell.Length= 0;
                  _sbPending.Length= 0;
                  _intOpenCount= 0;
                  _intCloseCount= 0;
                  _intCellCount++;
                  if(_bCloseRecord) {
                     _bCloseRecord= false;
                     yield return null;
                     _intCellCount= 0;
                  }
                  _charProcDelegate= StateOpen;
               }
            }
            cProcess= ReadChar(textReader);
         }
         if(_sbCell.Length > 0) {
            yield return _sbCell.ToString();
            _sbCell.Length= 0;
            _intCellCount++;
         }
         if(_intCellCount > 0) { yield return null; }
         ProcessEndOfFile();
      }

      Boolean StateOpen(Char cProcess) {
         if(cProcess == Tokens.FieldSeparate) {
            ResetRowCRNL();
            return true;
         }
         if(cProcess == Tokens.FieldOpen) {
            _charProcDelegate= StateInCell;
            _intOpenCount++;
            return false;
         }
         Boolean bWasRowTerminator;
         if(ProcessRowCRNL(cProcess, out bWasRowTerminator)) {
            if(bWasRowTerminator) {
               _bCloseRecord= true;
               return true;
            }
            return false;
         }
         _sbCell.Append(cProcess);
         return false;
      }

      Boolean StateInCell(Char cProcess) {
         if(cProcess == Tokens.FieldClose) {
            _sbPending.Append(cProcess);
            _charProcDelegate= StateClosingCell;
            _intCloseCount++;
            return false;
         }
         if(cProcess == Tokens.FieldSeparate && _sbCell.EndsWith(Tokens.FieldClose) && (_intCloseCount % 2) == 1) {
            ResetRowCRNL();
            return true;
         }
         ProcessCellCRNL(cProcess);
         _sbCell.Append(cProcess);
         return false;
      }

      /// <summary>
      /// Example with a double-quote close token: the input "a""b", gives the cell a"b. Of the two
      /// adjacent close tokens only the first lands in the cell, and parsing goes back inside the
      /// cell.
      /// </summary>
      Boolean StateClosingCell(Char cProcess) {
         if(cProcess == Tokens.FieldSeparate) {
            ResetRowCRNL();
            return true;
         }
         if(cProcess == Tokens.FieldClose) {
            if(_sbPending.EndsWith(Tokens.FieldClose)) {
               _sbCell.Append(_sbPending);
               _sbPending.Length= 0;
               _charProcDelegate= StateInCell;
            } else {
               _sbCell.Append(_sbPending);
               _sbPending.Length= 0;
               _charProcDelegate= StateOpen;
            }
            _intCloseCount++;
            return false;
         }
         Boolean bWasRowTerminator;
         if(ProcessRowCRNL(cProcess, out bWasRowTerminator)) {
            if(bWasRowTerminator) {
               _bCloseRecord= true;
               return true;
            }
            return false;
         }
         // Whitespace after a close stays pending; any other character shows the close was text,
         // so the pending close and whitespace join the cell.
         if(cProcess == '\t' || cProcess == ' ') { _sbPending.Append(cProcess); } else {
            _sbCell.Append(_sbPending);
            _sbPending.Length= 0;
            _sbCell.Append(cProcess);
            _charProcDelegate= StateInCell;
         }
         return false;
      }

      /// <summary>
      /// Returns '\0' when the reader yields nothing, which also leaves _intBufFilled at zero and
      /// ends the loop in ProcessCells.
      /// </summary>
      Char ReadChar(TextReader textReader) {
         if(_intBufPos < _intBufFilled) { return _acBuffer[_intBufPos++]; }
         _intBufPos= 0;
         _intBufFilled= textReader.Read(_acBuffer, 0, _acBuffer.Length);
         if(_intBufPos < _intBufFilled) { return _acBuffer[_intBufPos++]; }
         return '\0';
      }
   }
}
