using System.Text;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{

    /// <summary>
    /// Decodes an encoded HTML input string back into its original text content.
    /// </summary>
    public class HTMLTextDecoder
    {
        /// <summary>
        /// 
        /// </summary>
        private delegate bool ProcessCharDelegate(char cProcess);

        /// <summary>
        /// 
        /// </summary>
        private ProcessCharDelegate _charProcDelegate;

        /// <summary>
        /// 
        /// </summary>
        private readonly StringBuilder _sbBuffer = new StringBuilder();

        /// <summary>
        /// 
        /// </summary>
        private readonly StringBuilder _sbSymbol = new StringBuilder();

        /// <summary>
        /// 
        /// </summary>
        public HTMLTextDecoder()
        {
        }

        /// <summary>
        /// Decodes the specified input string and returns the "normalised" [decoded] string.
        /// </summary>
        /// <param name="strSource">The string source.</param>
        /// <returns></returns>
        public string Decode(string strSource)
        {
            int intLength = strSource.Length;
            // Buffers are cleared first, so one instance can be reused, but it is not for use from
            // two threads at once.
            ResetState();

            _charProcDelegate = ProcessText;
            char cProcess;
            for (int p = 0; p < intLength; p++)
            {
                cProcess = strSource[p];
                // The handler's return value is ignored; only the state switch each handler makes
                // matters.
                _charProcDelegate(cProcess);
            }
            // A name with no closing ";" at the end of input is copied as text, e.g. "a&amp" stays
            // "a&amp"; a numeric entity left so is dropped.
            if (_charProcDelegate == (ProcessCharDelegate)ProcessSymbol)
                _sbBuffer.Append('&').Append(_sbSymbol);
            return GetBuffer();
        }

        /// <summary>
        /// Processes the text.
        /// </summary>
        /// <param name="cProcess">The c process.</param>
        private bool ProcessText(char cProcess)
        {
            switch (cProcess)
            {
                case '&':
                    // The "&" is held back until ProcessSymbol knows whether a name follows.
                    _charProcDelegate = ProcessSymbol;
                    break;
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Processes the symbol.
        /// </summary>
        /// <param name="cProcess">The c process.</param>
        private bool ProcessSymbol(char cProcess)
        {

            switch (cProcess)
            {
                case '#':
                    // Only a "#" right after "&" starts a numeric entity; a later "#" becomes part
                    // of a named symbol.
                    if (_sbSymbol.Length == 0)
                    {
                        _charProcDelegate = ProcessSymbolNumeric;
                    }
                    else
                    {
                        _sbSymbol.Append(cProcess);
                    }
                    break;
                case ';':
                    char cDecoded = (char)0;
                    cDecoded = HTMLText.DecodeSymbol(_sbSymbol.ToString());

                    // A zero result from DecodeSymbol is taken as an unknown name, which is copied
                    // as text.
                    if (cDecoded != (char)0)
                    {
                        _sbBuffer.Append(cDecoded);
                    }
                    else
                    {
                        _sbBuffer.Append('&').Append(_sbSymbol).Append(cProcess);
                    }
                    _sbSymbol.Length = 0;
                    _charProcDelegate = ProcessText;
                    return true;

                // Any other character, such as the space in "Smith & Jones", ends the name, and
                // the "&" and name are copied as text.
                default:
                    if (char.IsLetterOrDigit(cProcess))
                    {
                        _sbSymbol.Append(cProcess);
                    }
                    else
                    {
                        _sbBuffer.Append('&').Append(_sbSymbol);
                        _sbSymbol.Length = 0;
                        _charProcDelegate = ProcessText;
                        ProcessText(cProcess);
                    }
                    break;
            }
            return false;
        }



        /// <summary>
        /// Processes the symbol numeric.
        /// </summary>
        /// <param name="cProcess">The c process.</param>
        private bool ProcessSymbolNumeric(char cProcess)
        {
            int intCode;
            switch (cProcess)
            {
                case '\n':
                case ' ':
                case '\r':
                case '\t':
                /* ignore these mid symbol as the symbol appears not to have been closed with ; */
                    break;
                case ';':

                    // Only decimal digits parse; "&#x41;" fails TryParse and is dropped.
                    if (int.TryParse(_sbSymbol.ToString(), out intCode))
                    {
                        // Codes from 0x10000 to 0x10FFFF become a surrogate pair; the cast keeps
                        // only the low 16 bits of any other code.
                        if (intCode >= 0x10000 && intCode <= 0x10FFFF)
                            _sbBuffer.Append(char.ConvertFromUtf32(intCode));
                        else
                            _sbBuffer.Append((char)intCode);
                    }
                    _sbSymbol.Length = 0;
                    _charProcDelegate = ProcessText;
                    return true;
                default:
                    _sbSymbol.Append(cProcess);
                    break;
            }
            return false;
        }


        /// <summary>
        /// 
        /// </summary>
        private void ResetState()
        {
            _sbBuffer.Length = 0;
            _sbSymbol.Length = 0;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private string GetBuffer()
        {
            string strResult = _sbBuffer.ToString();
            // The buffers are cleared after the result is read so large text is not held between
            // calls.
            ResetState();
            return strResult;
        }
    }
}
