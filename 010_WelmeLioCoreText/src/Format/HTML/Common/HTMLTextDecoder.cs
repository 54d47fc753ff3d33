/*
 * Decodes HTML character references in a string with a three-state character machine: ProcessText
 * copies plain characters, '&' hands control to ProcessSymbol, which gathers a named reference,
 * and "&#" hands it to ProcessSymbolNumeric, which gathers a decimal or hex number. The current
 * state is the method held in _charProcDelegate, and each state writes to the shared _sbBuffer
 * output and _sbSymbol scratch buffers. A reference that fails to decode, or that the input ends
 * inside, is written back as its original text. Each Decode sets the state before feeding
 * characters, and GetBuffer flushes the pending reference and clears the buffers afterwards.
 */
using System;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;





namespace WelmeLio.Core.Text.Format.HTML.Common;

/// <summary>
/// Every call works on the same instance buffers and state field, so one instance runs one decode
/// at a time.
/// </summary>
public class HTMLTextDecoder
{
    /// <summary>
    /// Signature shared by the three state methods, so a state change is just an assignment of
    /// another method.
    /// </summary>
    private delegate Boolean ProcessCharDelegate(Char cProcess);
    private readonly   StringBuilder _sbBuffer   = new StringBuilder();
    /// <summary>
    /// Holds the reference body between '&amp;' and ';', which is a name, decimal digits, or 'X'
    /// followed by hex digits; 10 is only the starting capacity and it grows for longer input.
    /// </summary>
    private readonly   StringBuilder _sbSymbol   = new StringBuilder(10);
    /// <summary>
    /// Current state; each state method reassigns it to move on, and GetBuffer reads it to see
    /// whether the input ended inside a reference.
    /// </summary>
    private            ProcessCharDelegate _charProcDelegate;

    #region Public Methods

    public HTMLTextDecoder() { }

    /// <summary>
    /// Example: "a&amp;#65;b" passes 'a' through, gathers "65" in the numeric state, appends 'A' at
    /// ';', then passes 'b', giving "aAb".
    /// </summary>
    public String Decode(String strSource)
    {
        // Preconditions
        if (String.IsNullOrEmpty(strSource))
            return String.Empty;

        Char                         cProcess;
        Int32                        iLength = strSource.Length;

        ResetState();

        // ResetState clears only the buffers, so without this line a call would start in whatever
        // state the previous call ended in.
        _charProcDelegate = ProcessText;

        // Process the input
        for (Int32 iText = 0;
             iText < iLength;
             iText++)
        {
            cProcess = strSource[iText];

            _charProcDelegate(cProcess);
        }

        return GetBuffer();
    }

    public String Decode(String strSource, out Boolean changed)
    {
        changed = false;

        // Preconditions
        if (String.IsNullOrEmpty(strSource) == true) { return String.Empty; }

        Char                         cProcess;
        Int32                        iLength = strSource.Length;

        ResetState();

        _charProcDelegate = ProcessText;

        // Process the input
        for (Int32 iText = 0;
             iText < iLength;
             iText++)
        {
            cProcess = strSource[iText];

            _charProcDelegate(cProcess);

            // Once set, changed stays true. Before that, each step checks only the last output
            // char against the input char at the same index. For "a&amp;b" the output "a&" differs
            // at index 1, so changed becomes true.
            if (changed == false)
            {
                int iPos = _sbBuffer.Length - 1;

                // iPos >= 0 skips steps before any output exists, such as a leading '&' that is
                // still being held.
                if (iPos >= 0 && iPos < _sbBuffer.Length && iPos < strSource.Length)
                    changed = _sbBuffer[iPos] != strSource[iPos];
            }
        }

        return GetBuffer();
    }

    /// <summary>
    /// A maxIterations below 1 means one plain Decode. Otherwise the text is decoded once and again
    /// while the last pass reported a change, with at most maxIterations further passes. Example
    /// with maxIterations 1: "&amp;#38;#60;" first becomes "&amp;#60;" (changed at index 2, '6'
    /// against '3'), the one extra pass gives "&lt;", and the loop then stops on the count.
    /// </summary>
    public String DecodeIterate(String strSource, Int32  maxIterations)
    {
        // Preconditions
        if (maxIterations < 1) { return Decode(strSource); }

        String                         strText;
        Boolean                        changed;
        Int32                          nTries = 0;

        strText = Decode(strSource, out changed);

        // Process the input
        while (changed == true)
        {
            // The post-increment tests the count before this pass, so the loop runs at most
            // maxIterations passes.
            if (nTries++ >= maxIterations) break;

            strText = Decode(strText, out changed);
        }
        return strText;
    }

    #endregion
    #region Private Methods

    /// <summary>
    /// The '&amp;' is held back without output; ProcessSymbol, ProcessSymbolNumeric or GetBuffer
    /// writes it back if no reference is decoded.
    /// </summary>
    private Boolean ProcessText(Char cProcess)
    {
        // Decode Symbol
        if (cProcess == '&')
        {
            _charProcDelegate = ProcessSymbol;
            return false;
        }

        // Not part of the Symbol
        _sbBuffer.Append(cProcess);

        return false;
    }

    /// <summary>
    /// Only letters build a name, so "&amp;frac12;" stops at '1', goes back as "&amp;frac1", and
    /// "2;" then follows as plain text. A second '&amp;' right after the first is written literally
    /// and starts no reference, so "&amp;&amp;#65;" comes back unchanged.
    /// </summary>
    private Boolean ProcessSymbol(Char cProcess)
    {
        switch (cProcess)
        {
            case '#':

                // Check Format: Numeric
                if (_sbSymbol.Length == 0)
                {
                    _charProcDelegate = ProcessSymbolNumeric;
                }

                // Symbol Data
                else
                {
                    // A '#' after name letters stays in the name, so "&a#b;" looks up "a#b".
                    _sbSymbol.Append(cProcess);
                }
                break;

            case ';':
                // Try to Decode the symbol
                Char cDecoded;

                // A '\0' result is taken as an unknown name, which is then written back as
                // "&name;".
                cDecoded = HTMLText.DecodeSymbol(_sbSymbol.ToString());

                // Valid Symbol
                if (cDecoded != '\0')
                {
                    _sbBuffer.Append(cDecoded);
                }
                // Invalid Symbol
                else
                {
                    _sbBuffer.Append('&');
                    _sbBuffer.Append(_sbSymbol);
                    _sbBuffer.Append(cProcess);
                }
                _sbSymbol.Length = 0;
                _charProcDelegate = ProcessText;
                return true;

            default:
                // Start of Symbol
                if (Char.IsLetter(cProcess))
                {
                    _sbSymbol.Append(cProcess);
                }
                // Invalid Symbol
                else
                {
                    // The character that broke the name is written too, so "&a b" comes back as
                    // "&a b".
                    _sbBuffer.Append('&');
                    _sbBuffer.Append(_sbSymbol);
                    _sbBuffer.Append(cProcess);
                    _sbSymbol.Length = 0;
                    _charProcDelegate = ProcessText;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Hex letters are gathered here even without an 'x', so the ';' case picks decimal or hex only
    /// from the leading 'X' marker.
    /// </summary>
    private Boolean ProcessSymbolNumeric(Char cProcess)
    {
        switch (cProcess)
        {
            // Only an 'x' right after "&#" marks hex, stored as 'X'; a later 'x' is dropped, so
            // "&#1x2;" reads as decimal 12.
            case 'x':
            case 'X':
                // Start of Hex Decode
                if (_sbSymbol.Length == 0)
                {
                    _sbSymbol.Append('X');
                }
                break;

            case '0': case '1': case '2': case '3': case '4':
            case '5': case '6': case '7': case '8': case '9':
            case 'A': case 'B': case 'C': case 'D': case 'E': case 'F':
            case 'a': case 'b': case 'c': case 'd': case 'e': case 'f':
                // Symbol Data
                _sbSymbol.Append(cProcess);
                break;

            case ';':
                // Try to Decode the symbol
                Char cDecoded    = '\0';
                String strPair   = null;

                // Values from 0x10000 to 0x10FFFF become a surrogate pair. Values above 0x10FFFF
                // are cut down to 16 bits by the cast, and uint overflow wraps in the default
                // unchecked context. An empty or zero value gives '\0', which is treated as invalid.
                if (_sbSymbol.StartsWith('X'))
                {
                    // TryParseUnsignedHex skips the 'X' marker. Example: "&#x1F600;" parses to
                    // 0x1F600, which lies in the pair range, so two chars are appended.
                    if (TryParseUnsignedHex(_sbSymbol.ToString(), out var parseHexUint))
                    {
                        if (parseHexUint >= 0x10000 && parseHexUint <= 0x10FFFF)
                            strPair = Char.ConvertFromUtf32((Int32)parseHexUint);
                        else
                            cDecoded = (Char)parseHexUint;
                    }
                }
                else
                {
                    // Decimal parsing rejects hex letters, so "&#1a;" is written back as text.
                    if (TryParseUnsignedInteger(_sbSymbol.ToString(), out var parseUint))
                    {
                        if (parseUint >= 0x10000 && parseUint <= 0x10FFFF)
                            strPair = Char.ConvertFromUtf32((Int32)parseUint);
                        else
                            cDecoded = (Char)parseUint;
                    }
                }
                // Valid Symbol
                if (strPair != null)
                {
                    _sbBuffer.Append(strPair);
                }
                else if (cDecoded != '\0')
                {
                    _sbBuffer.Append(cDecoded);
                }
                // Invalid Symbol
                else
                {
                    // The marker comes back as uppercase, so "&#x;" is written back as "&#X;".
                    _sbBuffer.Append("&#");
                    _sbBuffer.Append(_sbSymbol);
                    _sbBuffer.Append(cProcess);
                }
                _sbSymbol.Length = 0;
                _charProcDelegate = ProcessText;
                return true;

            default:
                // Invalid Symbol
                _sbBuffer.Append("&#");
                _sbBuffer.Append(_sbSymbol);
                _sbBuffer.Append(cProcess);
                _sbSymbol.Length   = 0;
                _charProcDelegate = ProcessText;
                break;
        }
        return false;
    }

    /// <summary>
    /// Setting Length to 0 empties the builders but keeps their capacity for the next call.
    /// </summary>
    private void ResetState()
    {
        _sbBuffer.Length = 0;
        _sbSymbol.Length = 0;
    }

    /// <summary>
    /// Input that ends inside a reference is written back, so "a&amp;#3" yields "a&amp;#3". The
    /// buffers are cleared but the state field is left as it is, which is why each Decode sets it
    /// before starting.
    /// </summary>
    private String GetBuffer()
    {
        // Keep an unterminated symbol as text
        if (_charProcDelegate == (ProcessCharDelegate)ProcessSymbol)
            _sbBuffer.Append('&').Append(_sbSymbol);
        else if (_charProcDelegate == (ProcessCharDelegate)ProcessSymbolNumeric)
            _sbBuffer.Append("&#").Append(_sbSymbol);

        String     strDecoded = _sbBuffer.ToString();

        ResetState();

        return strDecoded;
    }

    /// <summary>
    /// Accepts only decimal digits; an empty string returns true with 0. ParseHexChar gives the
    /// digit value, so "65" becomes 0*10+6 = 6, then 6*10+5 = 65.
    /// </summary>
    private Boolean TryParseUnsignedInteger(String strSource, out uint intRet)
    {
        intRet = 0;

        foreach (Char cParse in strSource)
        {
            switch (cParse)
            {
                case '0': case '1': case '2': case '3': case '4':
                case '5': case '6': case '7': case '8': case '9':
                    intRet *= 10;
                    intRet += ParseHexChar(cParse);
                    break;

                default:
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Skips each 'x' or 'X' wherever it appears and builds the value in base 16, so "X41" gives 4,
    /// then 4*16+1 = 65.
    /// </summary>
    private Boolean TryParseUnsignedHex(String strSource, out uint intRet)
    {
        intRet = 0;

        foreach (Char cParse in strSource)
        {
            switch (cParse)
            {
                case 'x':
                case 'X':
                    break;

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
                    intRet *= 16;
                    intRet += ParseHexChar(cParse);
                    break;

                default:
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns 0 for a character that is not a hex digit; both parsers call it only after their
    /// switch has matched a digit.
    /// </summary>
    private UInt32 ParseHexChar(Char cParse)
    {
        if (cParse is >= '0' and <= '9') return (UInt32)(cParse - '0');
        if (cParse is >= 'A' and <= 'F') return (UInt32)(cParse - 'A' + 10);
        if (cParse is >= 'a' and <= 'f') return (UInt32)(cParse - 'a' + 10);

        return 0;
    }

    #endregion
};
