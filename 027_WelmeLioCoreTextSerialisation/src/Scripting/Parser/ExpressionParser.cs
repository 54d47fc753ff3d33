using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Parser {
    /// <summary>
    /// Parser to separate and resolve individual expresions in an object
    /// </summary>
    public class ExpressionParser {
        private readonly ITokenResolver _tokenResolverRoot;

        private ProcessCharDelegate _processState;
        // Token depth is a bit wonky since we've worked in a hack to treat 'gets' as method calls by appending "get_" to them
        // this was done so that we didn't need two separate states for parameters in index brackets
        private int _intTokenDepth;

        private int _intParamDepth;
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly Expression _expressionCurrent = new Expression();
        private readonly Stack<char> _openParams = new Stack<char>();

        /// <summary> Create an expression parser </summary>
        /// <param name="tokenResolverRoot">Token resolver to use to evaluate sub tokens for nested expressions</param>
        public ExpressionParser(ITokenResolver tokenResolverRoot) {
            _tokenResolverRoot = tokenResolverRoot;
        }

        /// <summary>
        /// Process the source string into a series of expressions as members with their initializing parameters
        /// </summary>
        /// <param name="strSource">The expression to process (without root getters)</param>
        public IEnumerable<Expression> ProcessExpression(string strSource) {
            var intPos = 0;
            var intLength = strSource.Length;

            // State is reset on every call, but the buffer, the current expression and the
            // open-bracket stack are instance fields, so one parser is not meant to run two
            // expressions at once.
            _processState = ProcessMember;
            _intTokenDepth = 0;
            _intParamDepth = 0;


            while (intPos < intLength) {
                var cProcess = strSource[intPos];
                if (_processState(cProcess)) {
                    // Resolve any sub parameters
                    ResolveParameters();
                    // The same Expression instance is yielded every time and then reset, so
                    // callers must use it before moving the enumerator on, not store it.
                    yield return _expressionCurrent;
                    _expressionCurrent.Reset();
                    // Token depth counts completed steps and is used only to decide whether a
                    // space is kept in a member name.
                    _intTokenDepth++;
                }
                intPos++;
            }

            //	Clean up at the end
            if (_sbBuffer.Length > 0) {
                // Text left in the buffer at the end becomes the last member name, as with "Name"
                // in "Item.Name"; a name already set by "(" is kept, so "Foo() " stays Foo.
                var strName = BufferClose();
                if (string.IsNullOrEmpty(_expressionCurrent.MemberName)) {
                    _expressionCurrent.MemberName = strName;
                }
            }

            if (!string.IsNullOrEmpty(_expressionCurrent.MemberName)) {
                ResolveParameters();
                yield return _expressionCurrent;
                _expressionCurrent.Reset();
            }
        }

        /// <summary>
        /// A single expression, as a member and series of initializing parameters
        /// </summary>
        public class Expression {
            private readonly List<object> _lstParams = new List<object>();

            internal Expression() {
                MemberName = string.Empty;
            }

            /// <summary> Create an instance of an Expression </summary>
            /// <param name="strName">Name of the expression's member</param>
            public Expression(string strName) {
                MemberName = strName;
            }

            /// <summary>Name of the member</summary>
            public string MemberName { get; internal set; }

            /// <summary> Parameters for the expression </summary>
            public List<object> Parameters {
                get { return _lstParams; }
            }

            internal void Reset() {
                MemberName = string.Empty;
                _lstParams.Clear();
            }
        }

        private delegate bool ProcessCharDelegate(char cProcess);

        private bool ProcessMember(char cProcess) {
            switch (cProcess) {
                case ' ':
                    // For ASP, we don't worry about whitespace until the very first character, so we avoid this character
                    if (_intTokenDepth != 0) {
                        break;
                    }
                    _sbBuffer.Append(cProcess);
                    break;
                case '.':
                    //	Handle double periods '..'
                    if (string.IsNullOrEmpty(_expressionCurrent.MemberName)) {
                        _expressionCurrent.MemberName = BufferClose();
                    }
                    return true;
                case '(': // NB Case fall through
                case '[':
                    _intParamDepth++;
                    _openParams.Push(InvertBrace(cProcess));
                    // Only the outermost bracket starts parameter parsing, and inner brackets are
                    // counted in ProcessParameters.
                    if (_intParamDepth == 1) {
                        _expressionCurrent.MemberName = BufferClose();
                        _processState = ProcessParameters;
                        // For "Items[0]" the name before '[' is yielded at once as a step of its
                        // own, and the index then becomes a separate get_Item step.
                        if (cProcess == '[') {
                            return true;
                        }
                    }
                    break;
                case '\t':
                case '\n':
                case '\r':
                    break;
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }

            return false;
        }

        private bool ProcessParameters(char cProcess) {
            // An inner opener is counted and copied at any depth, so its closer does not end the
            // parameter list.
            if (cProcess == '(' || cProcess == '[') {
                _intParamDepth++;
                _openParams.Push(InvertBrace(cProcess));
                _sbBuffer.Append(cProcess);
            } else if (_intParamDepth == 1) {
                switch (cProcess) {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        break;
                    case ',':
                        BufferAddParameter(false);
                        break;
                    case '\'':
                        _processState = ProcessQuotedParameter;
                        break;
                    case ']':
                    case ')':
                        // A closing bracket of the wrong kind is ignored, so "(1]" keeps reading
                        // parameters.
                        if (_openParams.Peek() == cProcess) {
                            _intParamDepth--;
                            _openParams.Pop();
                            BufferAddParameter(false);
                            _processState = ProcessMember;
                            if (cProcess == ']') {
                                // After ']' the buffer is preloaded with "get_Item", so the
                                // indexer becomes a method-style step with the parameters just
                                // gathered.
                                _sbBuffer.Append("get_Item");
                            }
                        }
                        break;
                    default:
                        _sbBuffer.Append(cProcess);
                        break;
                }
            } else {
                switch (cProcess) {
                    case ']':
                    case ')':
                        // Brackets nested inside a parameter are copied into its text, so they are
                        // resolved later as a sub-token.
                        if (_openParams.Peek() == cProcess) {
                            _intParamDepth--;
                            _openParams.Pop();
                            _sbBuffer.Append(cProcess);
                        }
                        break;
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        break;
                    default:
                        _sbBuffer.Append(cProcess);
                        break;
                }
            }
            return false;
        }

        private bool ProcessQuotedParameter(char cProcess) {
            switch (cProcess) {
                case '\'':
                    BufferAddParameterString();
                    _processState = ProcessParameters;
                    break;
                //	Escape special characters
                case '\\':
                    _processState = ProcessQuotedEscape;
                    break;
                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        /// <summary>
        /// An escaped character is added as-is, so "\'" puts a quote inside a quoted parameter.
        /// </summary>
        private bool ProcessQuotedEscape(char cProcess) {
            _sbBuffer.Append(cProcess);
            _processState = ProcessQuotedParameter;
            return false;
        }

        private char InvertBrace(char cProcess) {
            switch (cProcess) {
                case '(':
                    return ')';
                case '{':
                    return '}';
                case '[':
                    return ']';
                default:
                    return '\0';
            }
        }

        private void BufferAddParameter(bool bAllowEmpty) {
            var _strBuffer = _sbBuffer.ToString();
            _sbBuffer.Length = 0;
            // Empty, unquoted parameters are dropped, so "f(a,,b)" gives two parameters and "f()"
            // gives none.
            if (!string.IsNullOrEmpty(_strBuffer) | bAllowEmpty) {
                _expressionCurrent.Parameters.Add(_strBuffer);
            }
        }

        private void BufferAddParameterString() {
            var sbParam = new StringBuilder(_sbBuffer.ToString());
            //	StringBuilders are how we track which parameters are strings
            _sbBuffer.Length = 0;
            // A quoted parameter is kept as a StringBuilder only to mark it as a literal, so that
            // it is not resolved as a token.
            _expressionCurrent.Parameters.Add(sbParam);
        }

        private void BufferKill() {
            _sbBuffer.Length = 0;
        }

        private string BufferClose() {
            var strValue = _sbBuffer.ToString();
            _sbBuffer.Length = 0;
            return strValue;
        }

        /// <summary>
        /// Replace any sub tokens in an expression's parameters
        /// </summary>
        private void ResolveParameters() {
            if (_tokenResolverRoot != null) {
                for (var i = 0; i < _expressionCurrent.Parameters.Count; i++) {
                    //	If we are given a string, we assume the string is meant to be a token
                    //	so we will check for it and resolve it before passing is on
                    var val = _expressionCurrent.Parameters[i] as string;
                    if (val != null) {
                        // An unquoted parameter that resolves to null is left as its raw string,
                        // so a literal such as a number still reaches the call.
                        var newParam = _tokenResolverRoot.ResolveTokenValue(val);
                        if (newParam != null) {
                            _expressionCurrent.Parameters[i] = newParam;
                        }
                        continue;
                    }

                    //	If we are passed a StringBuilder, we assume the parameter is meant to 
                    //	be a literal string, so we convert the string builder back to a regular 
                    //	string before passing it on
                    var val2 = _expressionCurrent.Parameters[i] as StringBuilder;
                    if (val2 != null) {
                        _expressionCurrent.Parameters[i] = val2.ToString();
                        continue;
                    }
                }
            }
        }
    }
}
