/*
 * Turns a character stream from a TextReader into a sequence of JSON tokens, one per Read call,
 * all reported through the single reused Node. Characters are pulled through a 64-char buffer and
 * fed one at a time to the current state delegate. Entering a string, object or array pushes the
 * delegate to return to, and the matching exit pops it. Scalar text and string contents collect in
 * a shared StringBuilder, with TypeHint flags OR-ed alongside, and are handed to the Node when a
 * comma, colon or closing bracket ends them. When a closing bracket also ends a scalar, Read
 * returns the Value first and holds the bracket back for the next call.
 */
using WelmeLio.Core.Text.Serialisation.JSON.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

// ------------------------------------------------------------------------
namespace WelmeLio.Core.Text.Serialisation.JSON.Input
{
  public class Iterator<TState> : IDisposable, IJSONIterator<TState>
  {
    #region Types

    /// <summary>
    /// Each state handler takes one character and returns NodeType.None until that character
    /// completes a token.
    /// </summary>
    private delegate NodeType ProcessDelegate(char cProcess);

    #endregion
    #region Fields

    /// <summary>
    /// Read-ahead buffer: _intBufPos is the next char to hand out, and _intBufFilled is how many
    /// chars the last TextReader.Read delivered.
    /// </summary>
    private readonly char[] _acBuffer= new char[64];
    private int             _intBufPos = 0;
    private int             _intBufFilled = 0;

    /// <summary>
    /// Holds the handler to resume after the string, object or array that is now open; its Count is
    /// reported as Depth.
    /// </summary>
    private readonly Stack<ProcessDelegate> _stackDepth = new Stack<ProcessDelegate>(5);
    /// <summary>
    /// Handler for the next character; inside one object it switches between State_InObject and
    /// State_InValue without touching the stack.
    /// </summary>
    private ProcessDelegate _delCurrent;

    /// <summary>
    /// Text of the token being built; Buffer_GetPayload empties it whenever a node is emitted.
    /// </summary>
    private readonly StringBuilder _sbBuffer = new StringBuilder();
    private readonly char[] _acUniCode = new char[4];
    private int _intUniPos = 0;

    /// <summary>
    /// The one Node instance returned by the Node property and overwritten on every successful
    /// Read; a caller must Clone it to keep a token.
    /// </summary>
    private readonly Node _nodeRet = new Node();
    /// <summary>
    /// A structural node held back for the next Read because a Value had to be returned first.
    /// </summary>
    private NodeType _nodeDelayed = NodeType.None;
    /// <summary>
    /// Flags OR-ed together while a scalar is read; reset to None after each node the main loop of
    /// Read emits.
    /// </summary>
    private TypeHint _typeHint;

    private readonly TState _tState;

    private readonly TextReader _textReader;

    /// <summary>
    /// Set when a string begins with '$'; it turns the following Name into a Directive and is
    /// cleared after each emitted node.
    /// </summary>
    private bool           _bDirective;
    #endregion
    #region Constructor

    public Iterator(TextReader textReader)
    {
      _textReader = textReader;
      _tState     = default(TState);

      // Parsing starts at the root handler with an empty stack.
      _delCurrent = State_Root;
    }

    // ------------------------------------------------------------------------
    public Iterator(TextReader textReader, TState tState)
    {
      _textReader = textReader;
      _tState = tState;

      _delCurrent = State_Root;
    }

    #endregion
    #region IDisposable

    /// <summary>
    /// Holds nothing to release; the TextReader passed in is not closed here.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion
    #region Properties

    public Node Node
    {
      get { return _nodeRet; }
    }

    public int Depth
    {
      get { return _stackDepth.Count; }
    }

    public TState State
    {
      get { return _tState; }
    }

    #endregion
    #region Character Processing
    
    /// <summary>
    /// Set when a closing bracket arrives while a scalar or string is pending, so that Read emits
    /// that Value before the close.
    /// </summary>
    private bool _bCloseValue;
    /// <summary>
    /// Marks that a string ended since the last emitted node, so an empty "" still counts as a
    /// pending value at a closing bracket.
    /// </summary>
    private bool _bLastString;
    
    // ------------------------------------------------------------------------
    public bool Read()
    {
      NodeType nodeRet = NodeType.None;

      // Second half of a split close: the preceding Value already took the payload, so this node
      // carries an empty string and TypeHint.None.
      if (_nodeDelayed != NodeType.None)
      {
        _nodeRet.Update(_nodeDelayed, Buffer_GetPayload(), _typeHint);
        _nodeDelayed = NodeType.None;
        return true;
      }

      char cProcess = ReadChar();

      // ReadChar returns '\0' at end of input, which ends the loop.
      while (cProcess != '\0')
      {
        nodeRet = _delCurrent(cProcess);
        if (nodeRet != NodeType.None)
        {
          // Example: for [1], the ']' returns ExitArray while "1" is pending. This call returns
          // Value "1" with TypeHint.Number, and the next call returns ExitArray.
          if (_bCloseValue)
          {
            _bCloseValue = false;

            _nodeDelayed = nodeRet;
            nodeRet = NodeType.Value;
          }

          // Buffer_GetPayload also clears the buffer, so the next token starts empty.
          _nodeRet.Update(nodeRet, Buffer_GetPayload(), _typeHint);
          _typeHint = TypeHint.None;

          _bLastString = false;
          _bDirective  = false;

          return true;
        }

        cProcess = ReadChar();
      }

      // End of input with text still buffered, as for a bare top-level 42: that text is emitted as
      // a final Value.
      if ((nodeRet == NodeType.None) && Buffer_HavePayload())
      {
        _nodeRet.Update(NodeType.Value, Buffer_GetPayload(), _typeHint);
        return true;
      }

      // Always false here, because the loop only ends on '\0'.
      return cProcess != '\0';
    }

    // ------------------------------------------------------------------------
    //  Root State
    private NodeType State_Root(char cProcess)
    {
      // At top level, brackets return nodes at once and anything else is collected as a scalar.
      // For example, -1.5 gives Sign|Number|Decimal, while 1e-5 gives Number|Text|Compound because
      // its '-' follows buffered text.
      switch (cProcess)
      {
        case '{':
          return EnterObject();
        case '}':
          return ExitObject();
        case '[':
          return EnterArray();
        case ']':
          return ExitArray();

        // Continue without changing states.
        case '"':
          EnterString();
          break;
        case '+':
        case '-':
          _typeHint |= Buffer_HavePayload() ? TypeHint.Compound : TypeHint.Sign;
          _sbBuffer.Append(cProcess);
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
          _typeHint |= TypeHint.Number;
          _sbBuffer.Append(cProcess);
          break;
        case '.':
          _typeHint |= TypeHint.Decimal;
          _sbBuffer.Append(cProcess);
          break;
        case '\t':
        case '\n':
        case '\r':
        case ' ':
          break;
        default:
          _typeHint |= TypeHint.Text;
          _sbBuffer.Append(cProcess);
          break;
      }

      return NodeType.None;
    }

    // ------------------------------------------------------------------------
    //  Inside Object, checking for name.
    private NodeType State_InObject(char cProcess)
    {
      // While waiting for a name, only quotes, ':' and '}' matter; commas, whitespace and any
      // other characters outside quotes are ignored.
      switch (cProcess)
      {
        case '"':
          EnterString();
          break;
        case ':':
          // The ':' ends the name, and the characters that follow are read as its value.
          _delCurrent = State_InValue;
          return _bDirective ? NodeType.Directive : NodeType.Name;
        case '}':
          return ExitObject();
      }

      return NodeType.None;
    }

    // ------------------------------------------------------------------------
    //  Inside an array, moving between values without being inside a value.  Need
    //  to process potential special characters.
    private NodeType State_InArray(char cProcess)
    {
      // Matches State_InValue for array elements, except that a ',' keeps the array state.
      switch (cProcess)
      {
        //Nodes
        case '"':
          EnterString();
          break;
        case ',':
          // True for an empty string "" (hint String) but false right after a nested object or
          // array, so a comma after '}' or ']' emits nothing.
          if (!Buffer_HavePayloadValue())
            break;
          return NodeType.Value;
        case '{':
          return EnterObject();
        case '[':
          return EnterArray();

        //Exit
        case ']':
          // A pending scalar, or a string that just closed, must come out as a Value before
          // ExitArray; Read performs that split.
          _bCloseValue = Buffer_HavePayload() || _bLastString;
          return ExitArray();

        case '+':
        case '-':
          _typeHint |= Buffer_HavePayload() ? TypeHint.Compound : TypeHint.Sign;
          _sbBuffer.Append(cProcess);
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
          _typeHint |= TypeHint.Number;
          _sbBuffer.Append(cProcess);
          break;
        case '.':
          _typeHint |= TypeHint.Decimal;
          _sbBuffer.Append(cProcess);
          break;

        //Continue
        case '\t':
          break;
        case '\n':
          break;
        case '\r':
          break;
        case ' ':
          break;
        default:
          _typeHint |= TypeHint.Text;
          _sbBuffer.Append(cProcess);
          break;
      }

      return NodeType.None;
    }

    // ------------------------------------------------------------------------
    //  Inside an value, need to process closing values quotes and delimiters.
    private NodeType State_InValue(char cProcess)
    {
      switch (cProcess)
      {
        case '"':
          EnterString();
          break;
        case ',':
          // The comma ends the member, so the next characters are read as a name again whether or
          // not a Value is emitted.
          _delCurrent = State_InObject;
          if (!Buffer_HavePayloadValue())
            break;
          return NodeType.Value;

        case '{':
          return EnterObject();
        case '[':
          return EnterArray();

        case '}':
          // Same split as for ']' in an array: a trailing value is emitted before ExitObject.
          _bCloseValue = Buffer_HavePayload() || _bLastString;
          return ExitObject();

        case '+':
        case '-':
          _typeHint |= Buffer_HavePayload() ? TypeHint.Compound : TypeHint.Sign;
          _sbBuffer.Append(cProcess);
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
          _typeHint |= TypeHint.Number;
          _sbBuffer.Append(cProcess);
          break;
        case '.':
          _typeHint |= TypeHint.Decimal;
          _sbBuffer.Append(cProcess);
          break;

        //Continue
        case '\t':
          break;
        case '\n':
          break;
        case '\r':
          break;
        case ' ':
          break;

        default:
          _typeHint |= TypeHint.Text;
          _sbBuffer.Append(cProcess);
          break;
      }

      return NodeType.None;
    }

    // ------------------------------------------------------------------------
    //  Inside a string processing regular characters.
    private NodeType State_InString(char cProcess)
    {
      switch (cProcess)
      {
        case '"':
          ExitString();
          break;
        case '\\':
          _delCurrent = State_InStringEsc;
          break;
        case '$':
          // Only a '$' as the first character marks a directive; a later '$' clears the mark
          // again, so "$a$b" is not one.
          _bDirective = !Buffer_HavePayload();
          _sbBuffer.Append(cProcess);
          break;

        default:
          _sbBuffer.Append(cProcess);
          break;
      }
      return NodeType.None;
    }

    // ------------------------------------------------------------------------
    //  Inside a string processing escaped characters.
    private NodeType State_InStringEsc(char cProcess)
    {
      // Known escapes map to their character; any other escaped character is kept together with
      // its backslash, so \x stays \x.
      switch (cProcess)
      {
        case '"':
          _sbBuffer.Append('"');
          break;
        case '\\':
          _sbBuffer.Append('\\');
          break;
        case '/':
          _sbBuffer.Append('/');
          break;
        case 'b':
          _sbBuffer.Append('\b');
          break;
        case 'f':
          _sbBuffer.Append('\f');
          break;
        case 'n':
          _sbBuffer.Append('\n');
          break;
        case 'r':
          _sbBuffer.Append('\r');
          break;
        case 't':
          _sbBuffer.Append('\t');
          break;
        case 'u':
          // The state stays out of State_InString until four hex digits or a non-hex character
          // arrive.
          _delCurrent = State_InCharUni;
          return NodeType.None;
        default:
          _sbBuffer.Append('\\');
          _sbBuffer.Append(cProcess);
          break;
      }

      _delCurrent = State_InString;
      return NodeType.None;
    }

    // ------------------------------------------------------------------------
    //  Inside a string receivng unicode.
    private NodeType State_InCharUni(char cProcess)
    {
      if (IsHexDigit(cProcess))
      {
        _acUniCode[_intUniPos++] = cProcess;
        if (_intUniPos >= 4)
        {
          char cChar = (char)ParseUnicode(_acUniCode[0], _acUniCode[1], _acUniCode[2], _acUniCode[3]);

          _sbBuffer.Append(cChar);
        }
        else
          return NodeType.None;
      }
      else
      {
        for (int intPos = 0; intPos < _intUniPos; intPos++)
          _sbBuffer.Append(_acUniCode[intPos]);

        _sbBuffer.Append(cProcess);
      }

      // Reset for the next escape.
      _intUniPos = 0;
      _delCurrent = State_InString;
      return NodeType.None;
    }

    #endregion
    #region FSM

    // ------------------------------------------------------------------------
    private char ReadChar()
    {
      // Serve from the buffer; it is refilled with up to 64 chars only when it runs out.
      if (_intBufPos < _intBufFilled)
        return _acBuffer[_intBufPos++];

      _intBufPos = 0;

      _intBufFilled = _textReader.Read(_acBuffer, 0, _acBuffer.Length);
      if (_intBufPos < _intBufFilled)
        return _acBuffer[_intBufPos++];

      // TextReader.Read returns 0 at end of input, which is reported to callers as '\0'.
      return '\0';
    }

    // ------------------------------------------------------------------------
    private void EnterString()
    {
      // Assigns rather than OR-ing, so flags from text before the quote are dropped; only a hint
      // that is exactly String keeps the payload untrimmed.
      _typeHint = TypeHint.String;

      // ExitString resumes the pushed handler, returning to the name, value, array or root
      // context.
      _stackDepth.Push(_delCurrent);
      _delCurrent = State_InString;
    }

    // ------------------------------------------------------------------------
    private void ExitString()
    {
      _bLastString = true;
      _delCurrent = UpdateExitState();
    }

    // ------------------------------------------------------------------------
    private NodeType EnterObject()
    {
      _stackDepth.Push(_delCurrent);
      _delCurrent = State_InObject;
      return NodeType.EnterObject;
    }

    // ------------------------------------------------------------------------
    private NodeType ExitObject()
    {
      // Pops the handler saved by the matching EnterObject; with an empty stack it falls back to
      // State_Root.
      _delCurrent = UpdateExitState();
      return NodeType.ExitObject;
    }

    // ------------------------------------------------------------------------
    private NodeType EnterArray()
    {
      _stackDepth.Push(_delCurrent);
      _delCurrent = State_InArray;
      return NodeType.EnterArray;
    }

    // ------------------------------------------------------------------------
    private NodeType ExitArray()
    {
      _delCurrent = UpdateExitState();
      return NodeType.ExitArray;
    }

    // ------------------------------------------------------------------------
    private ProcessDelegate UpdateExitState()
    {
      // An unmatched close therefore does not throw, and parsing continues at the root.
      return _stackDepth.Count > 0 ? _stackDepth.Pop() : State_Root;
    }

    #endregion
    #region Buffer Helpers
    
    private bool Buffer_AddSpace()
    {
      int intPos = _sbBuffer.Length;
      return ((intPos > 0) && (_sbBuffer[intPos - 1] != ' '));
    }
    
    // ------------------------------------------------------------------------
    private bool Buffer_HavePayload()
    {
      return _sbBuffer.Length > 0;
    }

    // ------------------------------------------------------------------------
    private bool Buffer_HavePayloadValue()
    {
      // True for a finished string even when it is empty, or for any buffered text.
      return (_typeHint == TypeHint.String) || (_sbBuffer.Length > 0);
    }
    
    // ------------------------------------------------------------------------
    private string Buffer_GetPayload()
    {
      string strRet = string.Empty;

      if (_sbBuffer.Length > 0)
      {
        // Scalars lose trailing whitespace, such as a vertical tab that reached the buffer through
        // a default case; string contents are kept exactly.
        if (_typeHint != TypeHint.String)
          Buffer_TrimEnd();

        strRet = _sbBuffer.ToString();
        _sbBuffer.Length = 0;
      }

      return strRet;
    }

    // ------------------------------------------------------------------------
    private void Buffer_TrimEnd()
    {
      // Scans back to the last non-whitespace char; an all-whitespace buffer ends with intIndex -1
      // and is emptied.
      int intPos = _sbBuffer.Length - 1;
      if (intPos < 0)
        return;

      int intIndex;
      for (intIndex = intPos; intIndex >= 0; intIndex-- )
      {
        if (!char.IsWhiteSpace(_sbBuffer[intIndex]))
          break;
      }

      if (intIndex < intPos)
        _sbBuffer.Length = intIndex + 1;
    }

    #endregion
    #region Parse Helpers

    // ------------------------------------------------------------------------
    private uint ParseUnicode(char cPos1, char cPos2, char cPos3, char cPos4)
    {
      // Each hex digit is weighted by 16 to the power of its place (4096, 256, 16, 1), giving 0 to
      // 65535, which fits in a char.
      uint uiByte1 = ParseHexChar(cPos1) * 4096;
      uint uiByte2 = ParseHexChar(cPos2) *  256;
      uint uiByte3 = ParseHexChar(cPos3) *   16;
      uint uiByte4 = ParseHexChar(cPos4);

      return uiByte1 + uiByte2 + uiByte3 + uiByte4;
    }

    // ------------------------------------------------------------------------
    private bool IsHexDigit(char cTest)
    {
      if ((cTest >= '0') && (cTest <= '9'))
        return true;

      if ((cTest >= 'A') && (cTest <= 'F'))
        return true;

      if ((cTest >= 'a') && (cTest <= 'f'))
        return true;

      return false;
    }

    // ------------------------------------------------------------------------
    private uint ParseHexChar(char cParse)
    {
      // Returns 0 for a non-hex character; the only caller checks IsHexDigit first.
      if ((cParse >= '0') && (cParse <= '9'))
        return (uint)cParse - '0';

      if ((cParse >= 'A') && (cParse <= 'F'))
        return ((uint)cParse - 'A') + 10;

      if ((cParse >= 'a') && (cParse <= 'f'))
        return ((uint)cParse - 'a') + 10;

      return 0;
    }

    #endregion
  }
}
