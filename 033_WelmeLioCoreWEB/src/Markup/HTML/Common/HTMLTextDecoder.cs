using System;
using System.Text;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.WEB.Markup.HTML.Common
{
    /// <summary>
    /// Decodes HTML character references: "&amp;name;" is resolved by HTMLText.DecodeSymbol, and
    /// "&amp;#digits;" is parsed as a decimal code. A "&amp;" that starts no known name is kept as text.
    /// </summary>
    public class HTMLTextDecoder
    {
        private ProcessCharDelegate _charProcDelegate = null;
        private StringBuilder _sbBuffer = new StringBuilder();
        private StringBuilder _sbSymbol = new StringBuilder(10);

        public HTMLTextDecoder()
        {
        }

        delegate bool ProcessCharDelegate(char cProcess);



        /// <summary>
        /// A name left without ";" at the end of input is copied as text; a numeric entity left so
        /// is dropped.
        /// </summary>
        public string Decode(string strSource)
        {
            int intLength = strSource.Length;

            ResetState();

            _charProcDelegate = ProcessText;
            for (int intIndex = 0; intIndex != intLength; intIndex++)
            {
                char ch = strSource[intIndex];
                _charProcDelegate(ch);
            }
            if (_charProcDelegate == (ProcessCharDelegate)ProcessSymbol)
                _sbBuffer.Append('&').Append(_sbSymbol);
            return GetBuffer();
        }

        private bool ProcessText(char cProcess)
        {
            if (cProcess == '&')
            {
                _charProcDelegate = ProcessSymbol;
            }
            else
            {
                _sbBuffer.Append(cProcess);
            }
            return false;
        }

        /// <summary>
        /// Collects the name of a named entity; any other character, such as the space in
        /// "Smith &amp; Jones", ends it and the "&amp;" and name are copied as text.
        /// </summary>
        private bool ProcessSymbol(char cProcess)
        {
            switch (cProcess)
            {
                // "#" only switches to numeric mode when it is the first character after "&".
                case '#':
                    if (_sbSymbol.Length == 0)
                    {
                        _charProcDelegate = ProcessSymbolNumeric;
                        break;
                    }
                    else
                    {
                        _sbSymbol.Append(cProcess);
                    }
                    break;
                case ';':
                    char chCharCoce = HTMLText.DecodeSymbol(_sbSymbol.ToString());
                    // Unknown names, which come back as zero, are copied as text.
                    if (chCharCoce != 0)
                    {
                        _sbBuffer.Append(chCharCoce);
                    }
                    else
                    {
                        _sbBuffer.Append('&').Append(_sbSymbol).Append(cProcess);
                    }
                    _sbSymbol.Length = 0;
                    _charProcDelegate = ProcessText;
                    return true;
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
        /// Decimal only: "&amp;#65;" gives 'A', while a hex form such as "&amp;#x41;" fails to
        /// parse and is dropped.
        /// </summary>
        private bool ProcessSymbolNumeric(char cProcess)
        {
            switch (cProcess)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    break;
                case ';':
                    int intCharCode;
                    if (Int32.TryParse(_sbSymbol.ToString(), out intCharCode))
                    {
                        // Codes from 0x10000 to 0x10FFFF become a surrogate pair; the cast keeps
                        // only the low 16 bits of any other code.
                        if (intCharCode >= 0x10000 && intCharCode <= 0x10FFFF)
                            _sbBuffer.Append(char.ConvertFromUtf32(intCharCode));
                        else
                            _sbBuffer.Append((char)intCharCode);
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

    }
}
