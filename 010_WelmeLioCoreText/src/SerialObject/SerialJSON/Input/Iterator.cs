using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Input
{
    /// <summary>
    /// The iterator never reads TState; the value is only carried for the caller and returned
    /// through State.
    /// </summary>
    public class Iterator<TState> : IDisposable, IJSONIterator<TState>
    {

        /// <summary>
        /// Each state takes one char and returns NodeType.None until that char completes a node.
        /// </summary>
        private delegate NodeType ProcessDelegate(char cProcess);

        private readonly TState _tState;                            // Gets the user defined state
        private readonly TextReader _textReader;                    // The input object
        private readonly char[] _acBuffer = new char[64];           // The parsing buffer
        /// <summary>
        /// Holds the state to return to on each exit: EnterString, EnterObject and EnterArray push
        /// onto it, and UpdateExitState pops. Its count is what Depth reports.
        /// </summary>
        private readonly Stack<ProcessDelegate> _stackDepth         // The callback stack
            = new Stack<ProcessDelegate>(5);
        private readonly StringBuilder _sbBuffer                    // Accumulate payload
            = new StringBuilder();
        private readonly char[] _acUniCode = new char[4];           // Holds incoming hex[4] digits
        private readonly Node _nodeRet                              // Cached return node
            = new Node();

        /// <summary>
        /// Index of the next char within _acBuffer; the chars from here up to _intBufFilled are
        /// still unread.
        /// </summary>
        private int _intBufPos;                                     // Position in the stream
        private int _intBufFilled;                                  // last fill
        private ProcessDelegate _delCurrent;                        // Iteration stage
        private int _intUniPos;                                     // Current hex size

        /// <summary>
        /// Set when a close brace or bracket also ended a value; the next Read reports this type
        /// without touching the input.
        /// </summary>
        private NodeType _nodeDelayed = NodeType.None;              // Delayed node hand off
        private TypeHint _typeHint;                                 // How is the payload

        /// <summary>
        /// True when the current string began with $, which makes the next colon report Directive
        /// instead of Name; it is cleared after each node.
        /// </summary>
        private bool _bDirective;                                   // Keys with dollar sign prefix
        /// <summary>
        /// Set just before ExitObject or ExitArray when a value is still pending, so Read splits
        /// that step into a Value node now and the close node later.
        /// </summary>
        private bool _bCloseValue;                                  // delayed value flush
        /// <summary>
        /// Marks that a string closed since the last node, so an empty string such as [""] still
        /// counts as a value at the closing bracket.
        /// </summary>
        private bool _bLastString;                                  // last string terminated




        /// <summary>
        /// Starts in State_Root with the default TState; nothing is read from the reader until the
        /// first Read.
        /// </summary>
        public Iterator(TextReader textReader)
        {
            _textReader = textReader;
            _tState = default(TState);

            _delCurrent = State_Root;
        }


        public Iterator(TextReader textReader, TState tState)
        {
            _textReader = textReader;
            _tState = tState;

            _delCurrent = State_Root;
        }


        /// <summary>
        /// Does nothing, so the TextReader is not closed here.
        /// </summary>
        public void Dispose()
        {
        }


        public Node Node
        {
            get
            {
                return _nodeRet;
            }
        }


        /// <summary>
        /// Counts the saved states: after the opening brace of a document it is 1, and it drops
        /// back to 0 once that object closes.
        /// </summary>
        public int Depth
        {
            get
            {
                return _stackDepth.Count;
            }
        }


        public TState State
        {
            get
            {
                return _tState;
            }
        }


        /// <summary>
        /// Returns true with Node filled, or false at end of input when no payload is left. For
        /// {"a":1} the calls give EnterObject, then Name "a" (hint String) at the colon, then at
        /// the closing brace the pending 1 as Value with hint Number, and finally the delayed
        /// ExitObject with an empty value.
        /// </summary>
        public bool Read()
        {
            NodeType nodeType = NodeType.None;
            char cRead;

            // A close node held back by the previous call is returned first, before any more input
            // is read; the buffer is already empty, so its value is empty and its hint None.
            if (_nodeDelayed != NodeType.None)
            {
                _nodeRet.Update(_nodeDelayed, Buffer_GetPayload(), _typeHint);

                _nodeDelayed = NodeType.None;
                return true;
            }

            // A zero char from ReadChar ends the loop as end of input.
            while ((cRead = ReadChar()) != 0)
            {
                nodeType = _delCurrent(cRead);

                if (nodeType != NodeType.None)
                {
                    // The state has already moved past the close, so only the reporting is split:
                    // the Value node is returned now and the close type is stored for the next
                    // Read.
                    if (_bCloseValue)
                    {
                        _bCloseValue = false;
                        _nodeDelayed = nodeType;
                        nodeType = NodeType.Value;
                    }

                    _nodeRet.Update(nodeType, Buffer_GetPayload(), _typeHint);
                    // Flags and markers are reset so that each node's hints describe only its own
                    // payload.
                    _typeHint = TypeHint.None;

                    _bLastString = false;
                    _bDirective = false;

                    return true;
                }
            }

            // Text left at end of input, as in a bare top-level 42 or true, is returned as a final
            // Value; the next call then finds nothing and returns false.
            if (nodeType == NodeType.None && Buffer_HavePayload())
            {
                _nodeRet.Update(NodeType.Value, Buffer_GetPayload(), _typeHint);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Outside any structure. Whitespace is skipped here, as it is inside arrays and values.
        /// </summary>
        private NodeType State_Root(char cProcess)
        {
            switch (cProcess)
            {
                // Document boundaries
                // -------------------
                case '{':
                    return EnterObject();

                case '}':
                    return ExitObject();

                case '[':
                    return EnterArray();

                case ']':
                    return ExitArray();

                // Payloads
                // --------
                case '"':
                    EnterString();
                    break;

                // A sign before any other payload text sets SignBefore, and a later one sets
                // SignAfter, so -1.5e-3 ends up with SignBefore, Number, Decimal, Text and
                // SignAfter.
                case '+':
                case '-':
                    _typeHint |= Buffer_HavePayload() ? TypeHint.SignAfter : TypeHint.SignBefore;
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

                // Letters and any other unlisted chars are kept and flagged as Text, which is how
                // unquoted words such as true, false and null arrive.
                default:
                    _typeHint |= TypeHint.Text;
                    _sbBuffer.Append(cProcess);

                    break;
            }

            return NodeType.None;
        }


        /// <summary>
        /// Only a quote, colon or close brace matters here; whitespace, commas and any other chars
        /// between members are ignored.
        /// </summary>
        private NodeType State_InObject(char cProcess)
        {
            switch (cProcess)
            {
                // String names in object are valid
                // --------------------------------
                case '"':
                    EnterString();
                    break;

                // Colon is the object separator
                // -----------------------------
                case ':':
                    // The name text stays in _sbBuffer until Read copies it into the node, and the
                    // colon hands the member's value to State_InValue.
                    _delCurrent = State_InValue;
                    return _bDirective ? NodeType.Directive : NodeType.Name;

                // Object struct boundaries
                // ------------------------
                case '}':
                    return ExitObject();
            }

            return NodeType.None;
        }


        /// <summary>
        /// Scalars are gathered the same way as in State_Root; this state adds comma separation and
        /// the closing bracket.
        /// </summary>
        private NodeType State_InArray(char cProcess)
        {
            switch (cProcess)
            {
                // Enter a string literal
                // ----------------------
                case '"':
                    EnterString();
                    break;

                // Array is wide open
                // ------------------
                case ',':
                    // Buffer_HavePayloadValue also counts an empty string, because EnterString set
                    // the hint to String, so ["",1] yields a Value "" at the comma. A comma with
                    // nothing pending, as after a nested object, reports nothing.
                    if (Buffer_HavePayloadValue())
                        return NodeType.Value;
                    break;

                // Nested structs are valid
                // ------------------------
                case '{':
                    return EnterObject();

                case '[':
                    return EnterArray();

                // Array struct boundaries
                // -----------------------
                case ']':
                    // A value is pending when text was gathered or a string closed since the last
                    // node: [1,2] gives Value 2 and then ExitArray on the next call, while []
                    // gives ExitArray at once.
                    _bCloseValue = Buffer_HavePayload() || _bLastString;
                    return ExitArray();

                // Payload allowed values [40-57]+Text
                // ----------------------------------
                case '+':
                case '-':
                    _typeHint |= Buffer_HavePayload() ? TypeHint.SignAfter : TypeHint.SignBefore;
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

                // Unexpected value but accommodate
                // --------------------------------
                default:
                    _typeHint |= TypeHint.Text;
                    _sbBuffer.Append(cProcess);
                    break;
            }

            return NodeType.None;
        }


        /// <summary>
        /// Reads one member value; a comma ends it and goes back to State_InObject for the next
        /// name.
        /// </summary>
        private NodeType State_InValue(char cProcess)
        {
            switch (cProcess)
            {
                // Enter a string literal
                // ----------------------
                case '"':
                    EnterString();
                    break;

                // Comma ends the value
                // --------------------
                case ',':
                    // The state switches even when no value is pending, as after a nested object
                    // or array whose close already returned control to this state.
                    _delCurrent = State_InObject;

                    if (Buffer_HavePayloadValue())
                        return NodeType.Value;
                    break;

                // Nested structs are valid
                // ------------------------
                case '{':
                    return EnterObject();

                case '[':
                    return EnterArray();

                // Object struct boundaries
                // ------------------------
                case '}':
                    // Uses the same pending check as the array close, so {"a":""} yields Value ""
                    // and then ExitObject.
                    _bCloseValue = Buffer_HavePayload() || _bLastString;
                    return ExitObject();

                // Payload allowed values [40-57]+Text
                // ----------------------------------
                case '+':
                case '-':
                    _typeHint |= Buffer_HavePayload() ? TypeHint.SignAfter : TypeHint.SignBefore;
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

                // Unexpected value but accommodate
                // --------------------------------
                default:
                    _typeHint |= TypeHint.Text;
                    _sbBuffer.Append(cProcess);
                    break;
            }

            return NodeType.None;
        }


        /// <summary>
        /// Collects string text verbatim: whitespace is kept, and no structural char has any effect
        /// until the closing quote.
        /// </summary>
        private NodeType State_InString(char cProcess)
        {
            switch (cProcess)
            {
                // Exit string
                // -----------
                case '"':
                    ExitString();
                    break;

                // Enter escape mode
                // -----------------
                case '\\':
                    _delCurrent = State_InStringEsc;
                    break;

                // Directives present as: $keyvalue
                // --------------------------------
                case '$':
                    // Only a $ as the very first char marks a directive: "$type" does, "a$b" does
                    // not, and the $ itself stays in the payload.
                    _bDirective = !Buffer_HavePayload();
                    _sbBuffer.Append(cProcess);
                    break;

                // Normal accumulation of string content
                // -------------------------------------
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }

            return NodeType.None;
        }


        /// <summary>
        /// Handles the char after a backslash and returns to State_InString, except after u, which
        /// hands the next four chars to State_InCharUni.
        /// </summary>
        private NodeType State_InStringEsc(char cProcess)
        {
            switch (cProcess)
            {
                // Simple unescaping
                // -----------------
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

                // Enter hex unicode state
                // -----------------------
                case 'u':
                    _delCurrent = State_InCharUni;
                    return NodeType.None;

                // What is this, input did not pass syntax check
                // ---------------------------------------------
                default:
                    // Unknown escapes are kept as written, so \q stays as the two chars backslash
                    // and q.
                    _sbBuffer.Append('\\');
                    _sbBuffer.Append(cProcess);
                    break;
            }

            _delCurrent = State_InString;
            return NodeType.None;
        }


        private NodeType State_InCharUni(char cProcess)
        {
            if (IsHexDigit(cProcess))
            {
                _acUniCode[_intUniPos++] = cProcess;
                if (_intUniPos < 4)
                    return NodeType.None;

                char cCreate = (char)ParseUnicode(
                    _acUniCode[0],
                    _acUniCode[1],
                    _acUniCode[2],
                    _acUniCode[3]
                );
                _sbBuffer.Append(cCreate);
            }
            else
            {
                for (int iLoop = 0; iLoop < _intUniPos; iLoop++)
                    _sbBuffer.Append(_acUniCode[iLoop]);
                _sbBuffer.Append(cProcess);
            }

            _intUniPos = 0;
            _delCurrent = State_InString;
            return NodeType.None;
        }


        /// <summary>
        /// Serves chars from the 64-char buffer and refills it from the reader when it runs out;
        /// returns Char.MinValue once the reader returns 0 chars.
        /// </summary>
        private char ReadChar()
        {
            if (_intBufPos < _intBufFilled)
                return _acBuffer[_intBufPos++];

            _intBufPos = 0;
            _intBufFilled = _textReader.Read(_acBuffer, 0, _acBuffer.Length);
            if (_intBufPos < _intBufFilled)
                return _acBuffer[_intBufPos++];

            return Char.MinValue;
        }


        /// <summary>
        /// Assigns String to _typeHint, replacing any flags gathered so far, and saves the current
        /// state to come back to at the closing quote.
        /// </summary>
        private void EnterString()
        {
            _typeHint = TypeHint.String;

            _stackDepth.Push(_delCurrent);
            _delCurrent = State_InString;
        }


        /// <summary>
        /// Returns to whichever state opened the string: State_InObject for a name, or
        /// State_InValue or State_InArray for a value.
        /// </summary>
        private void ExitString()
        {
            _bLastString = true;
            _delCurrent = UpdateExitState();
        }


        private NodeType EnterObject()
        {
            _stackDepth.Push(_delCurrent);
            _delCurrent = State_InObject;

            return NodeType.EnterObject;
        }


        private NodeType ExitObject()
        {
            _delCurrent = UpdateExitState();

            return NodeType.ExitObject;
        }


        private NodeType EnterArray()
        {
            _stackDepth.Push(_delCurrent);
            _delCurrent = State_InArray;

            return NodeType.EnterArray;
        }


        private NodeType ExitArray()
        {
            _delCurrent = UpdateExitState();

            return NodeType.ExitArray;
        }


        /// <summary>
        /// An empty stack yields State_Root instead of throwing, so unbalanced closes leave the
        /// iterator parsing at root.
        /// </summary>
        private ProcessDelegate UpdateExitState()
        {
            if (_stackDepth.Count > 0)
                return _stackDepth.Pop();
            return State_Root;
        }


        /// <summary>
        /// True when the buffer holds text that does not end in a space.
        /// </summary>
        private bool Buffer_AddSpace()
        {
            int iLength = _sbBuffer.Length;

            if (iLength > 0 && _sbBuffer[iLength - 1] != ' ')
                return true;

            return false;
        }


        private bool Buffer_HavePayload()
        {
            return _sbBuffer.Length > 0;
        }


        /// <summary>
        /// Unlike Buffer_HavePayload, this is also true for an empty quoted string, since the
        /// String hint alone shows that a value was started.
        /// </summary>
        private bool Buffer_HavePayloadValue()
        {
            return _typeHint == TypeHint.String || _sbBuffer.Length > 0;
        }


        /// <summary>
        /// Takes the gathered text and clears the buffer for the next node; unquoted payloads lose
        /// trailing whitespace, while quoted strings keep theirs.
        /// </summary>
        private string Buffer_GetPayload()
        {
            string strRet = String.Empty;

            if (_sbBuffer.Length > 0)
            {
                if (_typeHint != TypeHint.String)
                    Buffer_TrimEnd();

                strRet = _sbBuffer.ToString();
                _sbBuffer.Length = 0;
            }

            return strRet;
        }


        /// <summary>
        /// Scans back to the last non-whitespace char and cuts after it, so 12 followed by a form
        /// feed, which the states append as Text, becomes 12. An all-whitespace buffer becomes
        /// empty because iLoop ends at -1.
        /// </summary>
        private void Buffer_TrimEnd()
        {
            int iLength = _sbBuffer.Length - 1;

            if (iLength < 0)
                return;

            int iLoop;

            for (iLoop = iLength; iLoop >= 0; iLoop--)
            {
                if (!Char.IsWhiteSpace(_sbBuffer[iLoop]))
                    break;
            }

            if (iLoop < iLength)
                _sbBuffer.Length = iLoop + 1;
        }


        /// <summary>
        /// Weights the four digits as 4096, 256, 16 and 1, so 2,0,A,C gives 8192+0+160+12 = 8364.
        /// </summary>
        private uint ParseUnicode(char cPos1, char cPos2, char cPos3, char cPos4)
        {
            uint u1 = ParseHexChar(cPos1) * 4096u;
            uint u2 = ParseHexChar(cPos2) * 256u;
            uint u3 = ParseHexChar(cPos3) * 16u;
            uint u4 = ParseHexChar(cPos4);

            return (u1 + u2 + u3 + u4);
        }


        private bool IsHexDigit(char cTest)
        {
            if (cTest >= '0' && cTest <= '9')
                return true;
            if (cTest >= 'A' && cTest <= 'F')
                return true;
            if (cTest >= 'a' && cTest <= 'f')
                return true;

            return false;
        }


        /// <summary>
        /// Only called on chars that already passed IsHexDigit, so the fallback 0 is never reached
        /// from this class.
        /// </summary>
        private uint ParseHexChar(char cParse)
        {
            // HexDigit: one of
            // --------
            // 0 1 2 3 4 5 6 7 8 9 A B C D E F a b c d e f
            // ASCII 48.57      A..F=65..70   a..f=97..102

            if (cParse >= '0' && cParse <= '9')
                return (uint)(cParse - '0');
            if (cParse >= 'A' && cParse <= 'F')
                return 10u + (uint)(cParse - 'A');
            if (cParse >= 'a' && cParse <= 'f')
                return 10u + (uint)(cParse - 'a');

            return 0;
        }
    }


    /// <summary>
    /// Holds one iterator result: the node type, the payload text and the TypeHint flags. Only code
    /// in the same assembly can create or change one, through Update.
    /// </summary>
    public class Node
    {
        private TypeHint _typeHint;                 // Type hint for the payload
        private NodeType _nodeType = NodeType.None; // Type of node
        private string _strValue = String.Empty;    // Payload value


        internal Node()
        {
        }


        internal Node(Node nodeCopy)
        {
            _nodeType = nodeCopy._nodeType;
            _strValue = nodeCopy._strValue;
            _typeHint = nodeCopy._typeHint;
        }


        public NodeType Type
        {
            get
            {
                return _nodeType;
            }
        }


        public string Value
        {
            get
            {
                return _strValue;
            }
        }


        public TypeHint TypeHint
        {
            get
            {
                return _typeHint;
            }
        }


        /// <summary>
        /// Structural nodes are valid only with an empty value, and Name or Value nodes only with a
        /// non-empty one; any other type, Directive included, returns false. A Value read from an
        /// empty string "" therefore reports invalid.
        /// </summary>
        public bool IsValid()
        {
            bool bIsNull = String.IsNullOrEmpty(_strValue);

            switch (_nodeType)
            {
                case NodeType.EnterObject:
                case NodeType.ExitObject:
                case NodeType.EnterArray:
                case NodeType.ExitArray:
                    return bIsNull;

                case NodeType.Name:
                case NodeType.Value:
                    return !bIsNull;
            }

            return false;
        }


        /// <summary>
        /// Copies the three fields into a new Node that later Read calls do not change.
        /// </summary>
        public Node Clone()
        {
            return new Node(this);
        }


        /// <summary>
        /// Overwrites all three fields at once; Iterator calls this on its one shared Node for
        /// every result.
        /// </summary>
        internal void Update(NodeType nodeType, string strValue, TypeHint typeHint)
        {
            _nodeType = nodeType;
            _strValue = strValue;
            _typeHint = typeHint;
        }
    }
}
