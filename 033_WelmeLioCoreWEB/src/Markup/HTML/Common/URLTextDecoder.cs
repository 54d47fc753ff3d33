/*
 * Turns percent-encoded text back into plain text, one character at a time. Each input character,
 * after a raw "+" is swapped for a space, goes to whichever handler _charProcDelegate currently
 * points at: ProcessText or ProcessSymbolNumeric. Hex digits of an escape gather in _sbSymbol
 * until AppendSymbolBuffer turns them into one character through GetSymbolBuffer. Decoded text
 * collects in _sbBuffer. Decode returns the whole result at once, while DecodeStream yields it in
 * batches; both start with ResetState and share these buffers.
 */
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.WEB.Markup.HTML.Common
{
    /// <summary>
    /// Decodes percent-encoded text with a small state machine; "+" becomes a space, and up to two
    /// hex digits after "%" make one character.
    /// </summary>
    public class URLTextDecoder
    {
        /// <summary>
        /// Points at the handler for the next input character; ProcessText switches it to
        /// ProcessSymbolNumeric on "%", and the escape handler switches it back when the escape
        /// ends.
        /// </summary>
        private ProcessCharDelegate _charProcDelegate = null;
        private StringBuilder _sbBuffer = new StringBuilder();
        /// <summary>
        /// Holds the one or two hex digits of the escape in progress; GetSymbolBuffer empties it
        /// after reading.
        /// </summary>
        private StringBuilder _sbSymbol = new StringBuilder(10);

        public URLTextDecoder()
        {
        }

        delegate bool ProcessCharDelegate(char cProcess);

        /// <summary>
        /// Yields lazily; because the buffers are fields, enumerating this while calling Decode or
        /// another DecodeStream on the same instance mixes their output.
        /// </summary>
        public IEnumerable<char> DecodeStream(string strSource)
        {
            int intPos = 0;
            int intLength = strSource.Length;

            ResetState();

            _charProcDelegate = ProcessText;
            for (int intIndex = 0; intIndex != intLength; intIndex++)
            {
                char ch = strSource[intIndex];
                // The swap runs before escape parsing, so only a literal "+" becomes a space,
                // while "%2B" still decodes to "+".
                ch = ch == '+' ? ' ' : ch;
                _charProcDelegate(ch);

                // Once more than 20 decoded characters are pending they are yielded and the buffer
                // cleared, which keeps memory small for long input.
                if (_sbBuffer.Length > 20)
                {
                    while (intPos < _sbBuffer.Length)
                    {
                        yield return _sbBuffer[intPos++];
                    }
                    _sbBuffer.Length = 0;
                    intPos = 0;
                }
            }

            //Flush symbols
            AppendSymbolBuffer();
            // An escape cut off by the end of input was flushed just above: a trailing "%4" yields
            // the character with code 4, and a lone trailing "%" yields nothing.
            while (intPos < _sbBuffer.Length)
            {
                yield return _sbBuffer[intPos++];
            }
            ResetState();
        }

        public string Decode(string strSource)
        {
            int intLength = strSource.Length;

            ResetState();

            _charProcDelegate = ProcessText;
            for (int intIndex = 0; intIndex != intLength; intIndex++)
            {
                char ch = strSource[intIndex];
                ch = ch == '+' ? ' ' : ch;
                _charProcDelegate(ch);
            }

            //Flush symbols
            AppendSymbolBuffer();

            return GetBuffer();
        }

        private bool ProcessText(char cProcess)
        {
            if (cProcess == '%')
            {
                _charProcDelegate = ProcessSymbolNumeric;
            }
            else
            {
                _sbBuffer.Append(cProcess);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Each escape takes at most two hex digits: "%41" gives 'A', while "%263A" gives "&3A".
        /// </summary>
        private bool ProcessSymbolNumeric(char cProcess)
        {
            switch (cProcess)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                case 'A':
                case 'B':
                case 'C':
                case 'D':
                case 'E':
                case 'F':
                case 'a':
                case 'b':
                case 'c':
                case 'd':
                case 'e':
                case 'f':
                    _sbSymbol.Append(cProcess);
                    if (_sbSymbol.Length == 2)
                    {
                        // The second digit ends the escape; what follows is text again.
                        _charProcDelegate = ProcessText;
                        return AppendSymbolBuffer();
                    }
                    break;
                case '%':
                    // A "%" after a single digit ends that escape and starts the next one.
                    return AppendSymbolBuffer();
                default:
                    // When no digit is pending, the "%" itself is dropped, so "%zz" decodes to
                    // "zz".
                    AppendSymbolBuffer();
                    _charProcDelegate = ProcessText;
                    _sbBuffer.Append(cProcess);
                    return true;
            }
            return false;
        }

        private void ResetState()
        {
            _sbBuffer.Length = 0;
            _sbSymbol.Length = 0;
        }

        private string GetBuffer()
        {
            string strText = _sbBuffer.ToString();
            ResetState();
            return strText;
        }

        private bool AppendSymbolBuffer()
        {
            if (_sbSymbol.Length > 0)
            {
                char chValue = GetSymbolBuffer();
                // A zero value, as from "%00" or "%0", is dropped rather than appended.
                if (chValue != (char)0)
                {
                    _sbBuffer.Append(chValue);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the value four bits per digit from the one or two digits collected.
        /// </summary>
        private char GetSymbolBuffer()
        {
            uint uintIndex;
            uint uintChar = 0;
            // Shifts the running value four bits left before OR-ing in each digit: "4a" gives 4,
            // then 4<<4|10 = 74, which is 'J'.
            for (uintIndex = 0; uintIndex != _sbSymbol.Length; uintIndex++)
            {
                uintChar = uintChar << 4;
                uintChar = uintChar | ParseHexChar(_sbSymbol[(int)uintIndex]);
            }
            _sbSymbol.Length = 0;

            // At most two digits are collected, so the value is at most 0xFF and the cast loses
            // nothing.
            return (char)uintChar;
        }

        private uint ParseHexChar(char cParse)
        {
            if (cParse >= '0' && cParse <= '9')
            {
                return cParse - (uint)('0');
            }
            if (cParse >= 'A' && cParse <= 'F')
            {
                return cParse - (uint)('A') + 10;
            }
            if (cParse >= 'a' && cParse <= 'f')
            {
                return cParse - (uint)('a') + 10;
            }
            return 0;
        }

    }
}
