/*
 * Base for character-driven cell parsers: derived classes pull characters through ReadChar, which
 * serves them from a 1024-character buffer refilled from the TextReader, and pass them to
 * ProcessCRNL to find line breaks. InitState must run before a new reader is read, so that stale
 * buffer positions are not reused. BufferValid turns false once a refill returns no characters.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.TextTable.TableReader.MarkDownTableReader.Direct
{
    public abstract class CellParser
    {
        private char _cLastCRNL = '\x0000';
        private bool _bAlt;
        private bool _bufferValid = true;

        private int _intBufPos;

        private int _intBufFilled;

        #region Mandatory Field Instruction Methods

        /// <summary>
        /// Processes the cells.
        /// </summary>
        /// <param name="textReader">The text reader.</param>
        public abstract IEnumerable<string> ProcessCells( TextReader textReader );

        /// <summary>
        /// The StringReader is disposed when enumeration finishes or when the enumerator is
        /// disposed early.
        /// </summary>
        public IEnumerable<string> ProcessCells( string stringSource )
        {
            using ( StringReader stringReader = new StringReader( stringSource ) )
            {
                foreach ( string strValue in ProcessCells( stringReader ) )
                {
                    yield return strValue;
                }
            }
        }

        #endregion Mandatory Field Instruction Methods

        #region Properties

        protected bool BufferValid
        {
            [MethodImpl( MethodImplOptions.AggressiveInlining )]
            get { return _bufferValid; }
        }

        #endregion Properties

        #region protected properties

        /// <summary>
        /// Returns true for any CR or LF, and sets bValid only when the character starts a new
        /// break, so a mixed pair counts once. For "\r\n\n", the '\r' is valid, the '\n' sets _bAlt
        /// and is not valid, and the second '\n' matches the last character and is valid, giving
        /// two breaks.
        /// </summary>
        protected bool ProcessCRNL( char cProcess, out bool bValid )
        {
            bValid = false;
            if ( cProcess != '\r' && cProcess != '\n' )
            {
                _cLastCRNL = '\x0000';
                return false;
            }
            if ( _cLastCRNL == 0x0000 )
            {
                bValid = true;
                _bAlt = false;
            }
            else if ( _cLastCRNL == cProcess || _bAlt )
            {
                bValid = true;
                _bAlt = false;
            }
            else
            {
                _bAlt = true;
            }
            _cLastCRNL = cProcess;
            return true;
        }

        protected void ResetCRNL()
        {
            _cLastCRNL = '\x0000';
        }

        #endregion protected

        #region Read Support

        private readonly char[] _acBuffer = new char[1024];

        protected void InitState()
        {
            _intBufPos = 0;
            _intBufFilled = 0;
            _bufferValid = true;
        }

        /// <summary>
        /// Returns '\0' at end of input, so callers must test BufferValid rather than the returned
        /// character.
        /// </summary>
        protected char ReadChar( TextReader textReader )
        {
            if ( _intBufPos < _intBufFilled )
            {
                return _acBuffer[_intBufPos++];
            }
            _intBufPos = 0;
            _intBufFilled = textReader.Read( _acBuffer, 0, _acBuffer.Length );
            if ( _intBufPos < _intBufFilled )
            {
                return _acBuffer[_intBufPos++];
            }
            _bufferValid = false;
            return '\x0000';
        }

        #endregion Read Support
    }
}
