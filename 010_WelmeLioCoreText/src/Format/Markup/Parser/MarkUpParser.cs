using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.WEB.Markup.ML.Parser;

// Abstract base class for parsing a mark up.
// (To facilitate some type checking, the type T can be used to restrict the types of MarkUpElements returned.)
public abstract class MarkUpParser<T> where T : Elements.MarkUpElement
{
    // ##### LOCAL TYPES #####
        
    // Character processing delegate
    private delegate bool ProcessCharDelegate(char cProcess);

    
    // ##### INSTANCE MEMBERS #####
    
    private readonly char[] _acBuffer = new char[64];               // Read in buffer
    private readonly StringBuilder _sbBuffer = new StringBuilder(); // Character buffer being processed

    private int _intSourcePos;                                      // Position within source document being processed
    private int _intCharCount = -1;                                 // Number of characters from token start

    private int _intElementCount;                                   // Count of elements processed
    private int _intDelayEndPositon = -1;                           // Delayed end position of last element

    private bool _bDelayCloseText;                                  // Flag for delaying closing text until complete                             

    private int _intBufPos;                                         // Current position within buffer
    private int _intBufFilled;                                      // Filled count of characters

    private bool _bTextCompactWS = true;                            // True to compact white space during text reads
    private ProcessCharDelegate _charProcDelegate;                  // Character processing delegate
    
    private Elements.StructureType _structCurrent = Elements.StructureType.Text;    // Type of markup being processed
    private string _strName;
    private string _strContent;
    private string _strBlockExitToken = string.Empty;
    /// <summary>
    /// -2 means idle, -1 means '&lt;' has been seen, and 0 or more is the count of exit-token
    /// characters matched after "&lt;/".
    /// </summary>
    private int _intExitTokenMatches = -2;
            
    
    // ##### INSTANCE PROPERTIES #####

    // Get the character position within the source document being parsed
    public int SourcePosition => _intDelayEndPositon <= 0 ? _intSourcePos : _intDelayEndPositon;
    
    
    // Get the count of elements read
    public int ElementCount => _intElementCount;


    // Get or set the flag to compact whitespace for text
    protected bool CompactWhiteSpace
    {
        get => _bTextCompactWS;
        set => _bTextCompactWS = value;
    }
    
    // Internal parser
    protected IEnumerable<T> _ProcessSource(TextReader textReader)
    {
        // Initialize working state
        InitState();

        T elementProcess;

        // Read first character from source document
        char cInput = ReadChar(textReader);
        while (_intBufFilled > 0)
        {
            // Increment source document position and character count
            _intSourcePos++;
            _intCharCount++;

            // Process markup buffer
            if (_charProcDelegate(cInput) || _bDelayCloseText)
            {
                // When text is pending, the element type is forced to Text so the buffered text is
                // not labelled with the structure of the tag that interrupted it.
                elementProcess = CreateElement(_bDelayCloseText ? Elements.StructureType.Text : _structCurrent, _strName, _strContent);
                PreProcessElement(elementProcess);
                yield return elementProcess;
                _intElementCount++;
                PostProcessElement(elementProcess);

                // Completed markup element
                _intDelayEndPositon = -1;

                // Add the closing tag if needed
                if (_intExitTokenMatches > 0)
                {
                    elementProcess = CreateElement(Elements.StructureType.TagClose, _strBlockExitToken, string.Empty);
                    PreProcessElement(elementProcess);
                    yield return elementProcess;
                    _intElementCount++;
                    PostProcessElement(elementProcess);
                    _strBlockExitToken = string.Empty;
                    // Resetting to -2 returns the matcher to its idle state, so a later '<' starts
                    // a fresh match.
                    _intExitTokenMatches = -2;
                }

                // Reset processing flags
                ResetState();
            }

            // Read next character
            cInput = ReadChar(textReader);
        }

        // Text left in the buffer when input runs out is emitted as a final text element, so
        // trailing text is not lost.
        if (_sbBuffer.Length > 0)
        {
            elementProcess = CreateElement(Elements.StructureType.Text, string.Empty, GetBuffer(false));
                
            PreProcessElement(elementProcess);
            yield return elementProcess;
            _intElementCount++;
            PostProcessElement(elementProcess);
        }
    }


    // Creation of derived MarkUpElement type
    protected abstract T CreateElement(Elements.StructureType structTag, string strName, string strContent);


    // Optional pre-processing of each element that is read
    protected virtual void PreProcessElement(T elementProcess)
    {
    }
    
    
    // Optional post-processing of each element that is read
    protected virtual void PostProcessElement(T elementProcess)
    {
    }
    
    // Enter embedded block processing
    protected void EnterEmbeddedBlock(string strExitToken)
    {
        _strBlockExitToken = strExitToken.ToLower();
        _intExitTokenMatches = -2;
        _structCurrent = Elements.StructureType.Text;
        _charProcDelegate = ProcessEmbedded;
    }

    // Processing for plain text
    private bool ProcessText(char cProcess)
    {
        switch (cProcess)
        {
            case '\n': // Line Feed
            case '\r': // Return
            case '\t': // Tab
            case ' ':
                if (_bTextCompactWS == true)
                {
                    if (BufferEndsWith(' ') == false)
                        _sbBuffer.Append(' ');
                    return false;
                }
                break;

            case '<':
                _charProcDelegate = ProcessName;
                _intCharCount = -1;
                break;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for start of directive
    private bool ProcessName(char cProcess)
    {
        // Process start of token
        if (_intCharCount == 0)
        {
            switch (cProcess)
            {
                case '!':
                    DelayCloseText(2);
                    _structCurrent = Elements.StructureType.Directive;
                    _charProcDelegate = ProcessDirective;
                    break;

                case '?':
                    DelayCloseText(2);
                    _structCurrent = Elements.StructureType.Xml;
                    _charProcDelegate = ProcessXml;
                    break;

                case '/':
                    DelayCloseText(2);
                    _structCurrent = Elements.StructureType.TagClose;
                    break;

                default:
                    // Check if valid start character of tag
                    if (IsValidTagStart(cProcess))
                    {
                        DelayCloseText(2);
                        _sbBuffer.Append(cProcess);
                        _structCurrent = Elements.StructureType.TagOpen;
                    }
                    else
                    {
                        _sbBuffer.Append(cProcess);
                        _charProcDelegate = ProcessText;
                    }
                    break;
            }

            return false;
        }

        switch (cProcess)
        {
            case '\n':
            case '\r':
            case ' ':
            case '\t':
                _charProcDelegate = ProcessTag;
                _strName = GetBuffer(true);
                break;

            case '>':
                _charProcDelegate = ProcessText;
                // A "/" before '>' marks a self-closed tag; the slash is dropped so it does not
                // become part of the name.
                if (BufferEndsWith('/'))
                {
                    _structCurrent = Elements.StructureType.TagSingle;
                    _sbBuffer.Length--;
                }
                _strName = GetBuffer(true);
                return true;

            default:
                _sbBuffer.Append(cProcess);
                break;
        }

        return false;
    }


    // Processing for Directive open tags
    private bool ProcessDirective(char cProcess)
    {
        switch (cProcess)
        {
            case '-':
                // "<!--" gives a buffer of "-" when the second '-' arrives, and that starts a
                // comment; whitespace compacting is turned off so the comment text keeps its
                // spacing.
                if (BufferStartsWith('-'))
                {
                    ClearBuffer();
                    _structCurrent = Elements.StructureType.Comment;
                    _charProcDelegate = ProcessComment;
                    _bTextCompactWS = false;
                    return false;
                }

                break;

            case '[':
                // CDATA is detected when '[' follows "[CDATA" in the buffer, as in "<![CDATA[".
                if (BufferEndsWith("[CDATA"))
                {
                    _strName = "CDATA";
                    ClearBuffer();
                    _charProcDelegate = ProcessCDATADirective;
                    return false;
                }

                break;

            case '>':
                _charProcDelegate = ProcessText;
                _strContent = GetBuffer(false);
                return true;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for Xml
    private bool ProcessXml(char cProcess)
    {
        switch (cProcess)
        {
            case ' ':
                // The first space ends the processing-instruction name; any later space becomes
                // part of the content.
                if (string.IsNullOrEmpty(_strName))
                {
                    _strName = GetBuffer(true);
                    return false;
                }
                break;

            case '>':
                if (BufferEndsWith('?'))
                {
                    _charProcDelegate = ProcessText;
                    // Drops the '?' of "?>" from the content.
                    _sbBuffer.Length -= 1;
                    _strContent = GetBuffer(false);
                    return true;
                }
                break;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for comment
    private bool ProcessComment(char cProcess)
    {
        if (cProcess == '>' && BufferEndsWith("--"))
        {
            _charProcDelegate = ProcessText;
            // Removes the trailing "--" so the comment content does not include its closing
            // dashes.
            _sbBuffer.Length -= 2;
            _strContent = GetBuffer(false);
            _bTextCompactWS = true;
            return true;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for tags
    private bool ProcessTag(char cProcess)
    {
        switch (cProcess)
        {
            case '\'':
                _charProcDelegate = ProcessTagTextSingle;
                break;

            case '"':
                _charProcDelegate = ProcessTagTextDouble;
                break;

            case '>':
                _charProcDelegate = ProcessText;
                if (BufferEndsWith('/'))
                {
                    _structCurrent = Elements.StructureType.TagSingle;
                    _sbBuffer.Length -= 1;
                }
                _strContent = GetBuffer(true);
                return true;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for Single Text Parameters
    private bool ProcessTagTextSingle(char cProcess)
    {
        if (cProcess == '\'')
            _charProcDelegate = ProcessTag;
        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for Double Text Parameters
    private bool ProcessTagTextDouble(char cProcess)
    {
        if (cProcess == '"')
            _charProcDelegate = ProcessTag;
        _sbBuffer.Append(cProcess);
        return false;
    }
    
    // Processing for Embedded Markup
    private bool ProcessEmbedded(char cProcess)
    {
        switch (cProcess)
        {
            case '<':
                // Starts a match on '<' only when no match is already running; a second '<' during
                // a match sets the matcher back to idle.
                _intExitTokenMatches = _intExitTokenMatches < 0 ? -1 : -2;
                // Records where '<' began so that SourcePosition reports the end of the content
                // rather than the position after the exit token.
                _intDelayEndPositon = _intSourcePos - 1;
                break;

            case '/':
                if (_intExitTokenMatches == -1)
                    _intExitTokenMatches = 0;
                else
                {
                    // A '/' that does not follow '<' starts a possible comment or regular
                    // expression, so the matcher goes idle and the next characters are checked as
                    // a directive.
                    _intExitTokenMatches = -2;
                    _charProcDelegate = ProcessEmbeddedDirective;
                }
                break;

            case '>':
                // The whole exit token has been matched after "</", for example "script" makes 6
                // matches, so the block ends here.
                if (_intExitTokenMatches >= _strBlockExitToken.Length)
                {
                    _charProcDelegate = ProcessText;
                    // Removes "</" plus the token from the buffer, for example 2 + 6 = 8
                    // characters for "</script", so the content holds only the block body.
                    BufferRemove(_strBlockExitToken.Length + 2);
                    _strContent = GetBuffer(true);
                    return true;
                }
                _intExitTokenMatches = -2;
                break;

            case '\'':
                _charProcDelegate = ProcessEmbeddedTextSingle;
                break;

            case '"':
                _charProcDelegate = ProcessEmbeddedTextDouble;
                break;

            case '[':
                if (BufferEndsWith("<![CDATA"))
                    _charProcDelegate = ProcessCDATAEmbedded;
                break;

            default:
                bool bResetCheck = true;
                // The character is compared without case against the lowered token, so "</SCRIPT"
                // matches an exit token of "script".
                if (_intExitTokenMatches >= 0 && _intExitTokenMatches < _strBlockExitToken.Length &&
                    char.ToLower(cProcess) == _strBlockExitToken[_intExitTokenMatches])
                {
                    _intExitTokenMatches += 1;
                    bResetCheck = false;
                }
                if (bResetCheck)
                    _intExitTokenMatches = -2;
                break;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for closing out CDATA directives
    private bool ProcessCDATADirective(char cProcess)
    {
        if (cProcess == '>' && BufferEndsWith("]]"))
        {
            _charProcDelegate = ProcessText;
            BufferRemove(2);
            _strContent = GetBuffer(false);
            return true;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for closing out CDATA embedded
    private bool ProcessCDATAEmbedded(char cProcess)
    {
        if (cProcess == '>' && BufferEndsWith("]]"))
            _charProcDelegate = ProcessEmbedded;

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for single quote strings embedded
    private bool ProcessEmbeddedTextSingle(char cProcess)
    {
        // Check for single quote unless escaped
        if (cProcess == '\'' && (BufferEndsWith('\\') == false || BufferEndsWith("\\\\")))
            _charProcDelegate = ProcessEmbedded;

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for double quote strings embedded
    private bool ProcessEmbeddedTextDouble(char cProcess)
    {
        // Check for double quote unless escaped
        if (cProcess == '"' && (BufferEndsWith('\\') == false || BufferEndsWith("\\\\")))
            _charProcDelegate = ProcessEmbedded;

        _sbBuffer.Append(cProcess);
        return false;
    }


    // Processing for Directives within embedded markup
    private bool ProcessEmbeddedDirective(char cProcess)
    {
        switch (cProcess)
        {
            case '/':
                // Check if line comment
                if (BufferEndsWith('/'))
                    _charProcDelegate = ProcessEmbeddedCommentLine;
                // "</" starts the exit token, so matching of the token name begins
                else if (BufferEndsWith('<'))
                {
                    _intExitTokenMatches = 0;
                    _intDelayEndPositon = _intSourcePos - 2;
                    _charProcDelegate = ProcessEmbedded;
                }
                // Not comment and not escaped, must be end of directive
                else if (BufferEndsWith('\\') == false || BufferEndsWith("\\\\"))
                    _charProcDelegate = ProcessEmbedded;
                break;

            case '*':
                // Check for block comment opening token
                if (BufferEndsWith('/'))
                    _charProcDelegate = ProcessEmbeddedCommentBlock;
                break;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }

    // Process line comments within embedded markup
    private bool ProcessEmbeddedCommentLine(char cProcess)
    {
        switch (cProcess)
        {
            case '\n':
            case '\r':
                _charProcDelegate = ProcessEmbedded;
                break;

            case '/':
                // Seeing "</" inside a line comment still ends the block, so an exit tag on the
                // same line as a "//" comment is not missed.
                if (BufferEndsWith('<')) // EXIT TOKEN
                {
                    // Zero means "</" has been seen and matching of the token name begins with the
                    // next character.
                    _intExitTokenMatches = 0;
                    _charProcDelegate = ProcessEmbedded;
                }
                break;
        }

        _sbBuffer.Append(cProcess);
        return false;
    }

    // Process block comments within embedded markup
    private bool ProcessEmbeddedCommentBlock(char cProcess)
    {
        if (cProcess == '/' && BufferEndsWith('*'))
            _charProcDelegate = ProcessEmbedded;

        _sbBuffer.Append(cProcess);
        return false;
    }

    // Initialize processing state (begin parsing)
    private void InitState()
    {
        _intSourcePos = 0;
        _intElementCount = 0;
        _intBufPos = 0;
        _intBufFilled = 0;
        _charProcDelegate = ProcessText;
        _sbBuffer.Length = 0;
        _intCharCount = -1;
        _bDelayCloseText = false;
        _intDelayEndPositon = -1;
        _bTextCompactWS = true;
        _structCurrent = Elements.StructureType.Text;
        _strName = null;
        _strContent = null;
        _strBlockExitToken = string.Empty;
        _intExitTokenMatches = -2;
    }


    // Internal buffered character read
    private char ReadChar(TextReader textReader)
    {
        if (_intBufPos < _intBufFilled)
            return _acBuffer[_intBufPos++];

        _intBufPos = 0;
        _intBufFilled = textReader.Read(_acBuffer, 0, _acBuffer.Length);
        // A return of '\0' at end of input is never processed, because the main loop checks
        // _intBufFilled before it handles the character.
        return _intBufPos < _intBufFilled ? _acBuffer[_intBufPos++] : '\0';
    }


    // Reset processing flags and work variables
    private void ResetState()
    {
        _bDelayCloseText = false;
        _strName = null;
        _strContent = null;
    }
    
    
    // Setup to close delay, raise close text element in next iteration
    private void DelayCloseText(int intDelayOffset)
    {
        // Removes the '<' that started the tag so it does not end up in the text element that is
        // emitted first.
        BufferTrim('<');
        _strContent = GetBuffer(false);
        // The count is set to 0 rather than -1 because the character that opened the tag has
        // already been consumed.
        _intCharCount = 0;
        // When the text before the tag is empty, no text element is delayed, so no empty text
        // element is emitted between two tags.
        if (string.IsNullOrEmpty(_strContent) == false)
        {
            _bDelayCloseText = true;
            // The end of the text is set two characters back, before the '<' and the current
            // character, so SourcePosition points at the end of the text.
            _intDelayEndPositon = _intSourcePos - intDelayOffset;
        }
    }
    
    
    // Clear the contents of the internal string buffer
    private void ClearBuffer() => _sbBuffer.Length = 0;
    
    
    // Return the contents of the buffer as a string, optionally trimming leading and trailing whitespace
    private string GetBuffer(bool bTrim)
    {
        string strConent = string.Empty;

        if (bTrim)
            BufferTrim();
        if (BufferIsEmptyOrSpace() == false)
            strConent = _sbBuffer.ToString();
        _sbBuffer.Length = 0;
        _intCharCount = -1;

        return strConent;
    }


    // Return a substring of the buffer contents containing entire content up to a specific character
    private string BufferGetPart(char c)
    {
        int intPos = _sbBuffer.IndexOf(c); 
        return intPos == -1 ? string.Empty : _sbBuffer.ToString(0, intPos + 1);
    }
    
    
    // Check if the string buffer is empty or contains only whitespace
    private bool BufferIsEmptyOrSpace()
    {
        if (_sbBuffer.Length == 0)
            return true;
        // A single space is treated as empty because compacted whitespace between tags leaves
        // exactly one space.
        return _sbBuffer.Length == 1 && _sbBuffer[0] == ' ';
    }
    

    // Check if the first character in the string buffer matches a specific char
    private bool BufferStartsWith(char cTest) => _sbBuffer.Length >= 1 && _sbBuffer[0] == cTest;


    // Check if the last character in the string buffer matches a specific char
    private bool BufferEndsWith(char cTest)
    {
        int intCheckPos = _sbBuffer.Length - 1;
        return intCheckPos >= 0 && _sbBuffer[intCheckPos] == cTest;
    }


    // Check if the last set of characters in the string buffer matches a specific string
    private bool BufferEndsWith(string strTest) 
    {
        int intCheckPos = _sbBuffer.Length - strTest.Length;
        int intTestPos = 0;
        if (intCheckPos < 0)
            return false;
        while (intCheckPos < _sbBuffer.Length && intTestPos < strTest.Length)
        {
            if (_sbBuffer[intCheckPos] != strTest[intTestPos])
                return false;
            intCheckPos += 1;
            intTestPos += 1;
        }
        return intTestPos == strTest.Length;
    }


    // Remove trailing occurrences of a specific char from the end of the string buffer
    private void BufferTrim(char cRemove)
    {
        if(_sbBuffer.Length == 0)
            return;
        
        int intStart = _sbBuffer.Length - 1;
        for (; intStart >= 0; intStart--)
        {
            if (_sbBuffer[intStart] != cRemove)
                break;
        }
        // When every character matches, intStart ends at -1 and the buffer becomes empty.
        _sbBuffer.Length = intStart + 1;
    }


    // Remove leading and trailing whitespace chars from the string buffer
    private void BufferTrim()
    {
        if (_sbBuffer.Length == 0)
            return;
        
        int intStart = 0;
        for (; intStart < _sbBuffer.Length; intStart++)
        {
            if (char.IsWhiteSpace(_sbBuffer[intStart]) == false)
                break;
        }
        _sbBuffer.Remove(0, intStart);
        if (_sbBuffer.Length == 0)
            return;

        intStart = _sbBuffer.Length - 1;
        for (; intStart >= 0; intStart--)
        {
            if (char.IsWhiteSpace(_sbBuffer[intStart]) == false)
                break;
        }
        // Removes everything after the last character that is not whitespace; the count is the
        // length minus (the index + 1).
        _sbBuffer.Remove(intStart + 1, (_sbBuffer.Length - intStart) - 1);
    }


    // Remove the specified number of characters from the end of the string buffer
    private void BufferRemove(int intCharCount) =>
        _sbBuffer.Length = Math.Max(0, _sbBuffer.Length - intCharCount);


    // Check if a char should be considered valid for start of tag
    private bool IsValidTagStart(char cProcess)
    {
        // Letters are ok
        if (char.IsLetter(cProcess))
            return true;

        // Start token is OK
        if (cProcess == '_')
            return true;

        // Namespace separator is OK
        if (cProcess == ':')
            return true;

        // Anything else is bad bad bad
        return false;
    }
}
