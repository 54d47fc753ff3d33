using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Scripting.Parser
{
    /// <summary>
    /// The class used to expand tokens such as &lt;%Member.Method(param1,param2)%&gt; into
    /// a series of Member objects.
    /// </summary>
    public class ExpressionParser
    {
        /// <summary>
        /// One Expression instance is yielded for every part and reset afterwards. Callers must
        /// read each part before moving to the next, and must not keep references to it.
        /// </summary>
        private readonly Expression _expressionCurrent = new Expression();
        private readonly ITokenResolver _tokenResolverRoot;

        /// <summary>
        /// Used for all processing, which state does the parse currently consider itself in?
        /// </summary>
        private ProcessCharDelegate _processState;
        /// <summary>
        /// Used in Process* functions to cache the current buffer.  Parameters can be class members or values.
        /// </summary>
        private readonly StringBuilder _sbBuffer = new StringBuilder();

        private int _intTokenDepth; // Counter of tokens encountered
        private int _intParamDepth; // This counter is used to keep track of nesting parenthesis '(' or brackets '['
        private readonly Stack<char> _openParams = new Stack<char>();

        /// <summary>
        /// Initializes a new instance of the ExpressionParser class.
        /// </summary>
        /// <param name="tokenResolverRoot">An ITokenResolver object, which will be used to resolve any references to
        /// expression elements.</param>
        public ExpressionParser(ITokenResolver tokenResolverRoot)
        {
            _tokenResolverRoot = tokenResolverRoot;
        }

        /// <summary>
        /// Gets a series of expressions from the source string.
        /// </summary>
        /// <param name="strSource">Source string of the expression.  Ex: Items.ID[2].DisplayText</param>
        /// <returns>An enumerable sequence of Expressions, which may be chained together to determine
        /// the context of a resulting object.</returns>
        public IEnumerable<Expression> ProcessExpression(string strSource)
        {
            int intPos = 0;
            int intLength = strSource.Length;

            // Each call restarts in member state with zero depths.
            _processState = ProcessMember;
            _intTokenDepth = 0;
            _intParamDepth = 0;

            while (intPos < intLength)
            {
                char c = strSource[intPos];

                // True marks the end of one part. The parameters are resolved before the part is
                // handed out.
                if (_processState(c))
                {
                    ResolveParameters();
                    yield return _expressionCurrent;
                    _expressionCurrent.Reset();
                    _intTokenDepth++;
                }
                intPos++;
            }

            // Text after the last separator becomes the final member, e.g. "Bar" in "Foo.Bar".
            if (_sbBuffer.Length > 0)
            {
                var strName = BufferClose();
                if (String.IsNullOrEmpty(_expressionCurrent.MemberName))
                    _expressionCurrent.MemberName = strName;
            }
            if (!String.IsNullOrEmpty(_expressionCurrent.MemberName))
            {
                ResolveParameters();
                yield return _expressionCurrent;
                _expressionCurrent.Reset();
            }
        }

        /// <summary>
        /// This function parses characters sent to it for Member tokens
        /// </summary>
        /// <param name="cProcess">The character to process</param>
        /// <returns>True if an expression was encountered, false otherwise.</returns>
        private bool ProcessMember(char cProcess)
        {
            switch (cProcess)
            {
                case '\t':
                case '\n':
                case '\r':
                    // Ignore these
                    break;

                case ' ':
                    // Always copy embedded space characters
                    _sbBuffer.Append(cProcess);
                    break;

                // The name is taken from the buffer only if '(' has not already set it, so
                // "Foo(1).Bar" yields Foo with parameter 1, then Bar.
                case '.':
                    if (String.IsNullOrEmpty(_expressionCurrent.MemberName))
                        _expressionCurrent.MemberName = BufferClose();
                    return true;

                // '[' ends the preceding member at once. "Items[2].Name" yields Items, then
                // get_Item with parameter 2, then Name.
                case '(':
                case '[':
                    _intParamDepth++;
                    _openParams.Push(InvertBrace(cProcess));
                    if (_intParamDepth == 1)
                    {
                        _expressionCurrent.MemberName = BufferClose();
                        _processState = ProcessParameters;
                        if (cProcess == '[')
                            return true;
                    }
                    break;

                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }
            return false;
        }

        /// <summary>
        /// This function parses characters sent to it for Member tokens
        /// </summary>
        /// <param name="cProcess">The character to process</param>
        /// <returns>True if an expression was encountered, false otherwise.</returns>
        private bool ProcessParameters(char cProcess)
        {
            // An inner opener is counted at any depth and kept in the parameter text.
            if (cProcess == '(' || cProcess == '[')
            {
                _intParamDepth++;
                _openParams.Push(InvertBrace(cProcess));
                _sbBuffer.Append(cProcess);
                return false;
            }

            // Depth 1 is directly inside the outer bracket; commas split parameters only at this
            // level.
            if (_intParamDepth == 1)
            {
                // We're in the base parenthesis
                switch (cProcess)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        // Ignore these
                        break;

                    case ',':
                        BufferAddParameter(false);
                        break;

                    // Quoted text is collected separately, so commas, brackets and spaces inside
                    // it are kept.
                    case '\'':
                        _processState = ProcessQuotedParameter;
                        break;

                    case ')':
                    case ']':
                        // A closer that does not match the most recent opener is dropped.
                        if (_openParams.Peek() == cProcess)
                        {
                            _intParamDepth--;
                            _openParams.Pop();
                            BufferAddParameter(false);
                            _processState = ProcessMember;
                            if (cProcess == ']')
                            {
                                // The indexer becomes a member named get_Item, which the following
                                // '.' or the end of input closes.
                                _sbBuffer.Append("get_Item");
                            }
                        }
                        break;

                    default:
                        _sbBuffer.Append(cProcess);
                        break;
                }
            }
            else
            {
                switch (cProcess)
                {
                    case ')':
                    case ']':
                        // Parenthesis are being closed within.
                        if (_openParams.Peek() == cProcess)
                        {
                            _intParamDepth--;
                            _openParams.Pop();
                            _sbBuffer.Append(cProcess);
                        }
                        break;

                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        // Ignore these
                        break;

                    default:
                        _sbBuffer.Append(cProcess);
                        break;
                }
            }
            return false;
        }

        private bool ProcessQuotedParameter(char cProcess)
        {
            switch (cProcess)
            {
                case '\'':
                    BufferAddParameterString();
                    _processState = ProcessParameters;
                    break;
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
        /// The character after a backslash is kept verbatim, including a quote.
        /// </summary>
        private bool ProcessQuotedEscape(char cProcess)
        {
            _sbBuffer.Append(cProcess);
            _processState = ProcessQuotedParameter;
            return false;
        }

        private char InvertBrace(char cProcess)
        {
            switch (cProcess)
            {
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

        // Expression stuff

        private void BufferAddParameter(bool bAllowEmpty)
        {
            // Empty unquoted parameters are dropped, so "F(a,,b)" gets two parameters.
            string strBuffer = _sbBuffer.ToString();
            _sbBuffer.Length = 0;

            if (!String.IsNullOrEmpty(strBuffer) || bAllowEmpty)
                _expressionCurrent.Parameters.Add(strBuffer);
        }

        /// <summary>
        /// Quoted parameters are stored as StringBuilder so ResolveParameters passes them through
        /// as literals instead of resolving them.
        /// </summary>
        private void BufferAddParameterString()
        {
            StringBuilder sb = new StringBuilder(_sbBuffer.ToString());
            _sbBuffer.Length = 0;
            _expressionCurrent.Parameters.Add(sb);
        }

        private void BufferKill()
        {
            _sbBuffer.Length = 0;
        }

        private string BufferClose()
        {
            string rtn = _sbBuffer.ToString();
            _sbBuffer.Length = 0;
            return rtn.Trim();
        }

        /// <summary>
        /// Unquoted strings that resolve to a value are replaced by it; unresolved ones stay as raw
        /// text. With no resolver, quoted parameters remain StringBuilders.
        /// </summary>
        private void ResolveParameters()
        {
            if (_tokenResolverRoot != null)
            {
                for (int i = 0; i < _expressionCurrent.Parameters.Count; i++)
                {
                    if (_expressionCurrent.Parameters[i] is string strExpression)
                    {
                        var objResolved = _tokenResolverRoot.ResolveTokenValue(strExpression);
                        if (objResolved != null)
                            _expressionCurrent.Parameters[i] = objResolved;
                    }
                    else if (_expressionCurrent.Parameters[i] is StringBuilder sb)
                    {
                        _expressionCurrent.Parameters[i] = sb.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Represents a single member expression, ex: Items.ID[4]
        /// This object would contain two members, 1) The Name of the member - Items, and
        /// 2) The member parameters - ID[4].
        /// </summary>
        public class Expression
        {
            private readonly List<object> _lstParams = new List<object>();

            internal Expression()
            {
                MemberName = String.Empty;
            }

            public Expression(string strName)
            {
                MemberName = strName;
            }

            /// <summary>
            /// Gets the name of the member that this part represents.
            /// </summary>
            /// <value>The name of this sub expression's member.</value>
            public string MemberName { get; internal set; }

            /// <summary>
            /// Gets a list containing the member's parameters.
            /// </summary>
            /// <value>The parameters.</value>
            public List<Object> Parameters => _lstParams;

            internal void Reset()
            {
                MemberName = String.Empty;
                _lstParams.Clear();
            }
        }

        private delegate bool ProcessCharDelegate(char cProcess);
    }
}
