/*
 * Splits a dotted member path, such as 'Customer.Orders.Count' or 'Format('x', Name).Length', into
 * a sequence of Expression segments, each holding a member name and its call arguments.
 * ProcessExpression feeds one character at a time to the state method that _processState currently
 * points at. Member text collects in _sbBuffer until a '.' ends the segment or a '(' switches to
 * argument parsing. Each finished segment has its plain string arguments resolved through the
 * ITokenResolver, is yielded, and is then cleared and refilled for the next segment, so a caller
 * must read it before advancing the enumeration. All parsing state lives in fields, so one
 * instance parses one expression at a time.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    public class ExpressionParser
    {
        /// <summary>
        /// One parsed path segment. Its arguments are plain strings, StringBuilders for quoted
        /// literals until resolution, or whatever value the resolver returned.
        /// </summary>
        public class Expression
        {
            internal Expression()
            {
                MemberName = string.Empty;
            }

            public Expression(string strName)
            {
                MemberName = strName;
            }

            public string MemberName { get; internal set; }

            public List<object> Parameters { get { return _lstParams; } }

            /// <summary>
            /// Clears the segment in place so the parser can reuse the same instance; a caller
            /// still holding the previously yielded reference sees it emptied.
            /// </summary>
            internal void Reset()
            {
                MemberName = string.Empty;
                _lstParams.Clear();
            }

            private readonly List<object> _lstParams = new List<object>();
        }

        public ExpressionParser(ITokenResolver tokenResolverRoot)
        {
            _tokenResolverRoot = tokenResolverRoot;
        }

        public IEnumerable<Expression> ProcessExpression(string strSource)
        {
            var intPos = 0;
            var intLength = strSource.Length;

            // The state is reset on every call, so a parser can parse a new string once an earlier
            // enumeration has run to its end.
            _processState = ProcessMember;
            _intTokenDepth = 0;
            _intBraceDepth = 0;

            while (intPos < intLength)
            {
                var cProcess = strSource[intPos];

                // A true return means a '.' closed the segment: its arguments are resolved, it is
                // yielded and then emptied, and _intTokenDepth counts it so that later segments
                // drop spaces.
                if (_processState(cProcess))
                {
                    ResolveParameters();

                    yield return _expressionCurrent;

                    _expressionCurrent.Reset();

                    _intTokenDepth++;
                }

                intPos++;
            }

            // At the end of input, leftover text names the last segment unless a call already set
            // its name. For 'a.b' the buffer 'b' becomes the second segment; in 'Foo()x' the
            // trailing 'x' is discarded.
            if (_sbBuffer.Length > 0)
            {
                var strName = BufferClose();
                if (string.IsNullOrEmpty(_expressionCurrent.MemberName))
                {
                    _expressionCurrent.MemberName = strName;
                }
            }
            // Empty input, or input ending in '.', yields nothing here, because no name is left.
            if (string.IsNullOrEmpty(_expressionCurrent.MemberName) == false)
            {
                ResolveParameters();

                yield return _expressionCurrent;

                _expressionCurrent.Reset();
            }
        }

        /// <summary>
        /// Handles text outside parentheses and returns true only for '.'. If a call's '(' already
        /// set the name, the '.' keeps that name and does not read the buffer.
        /// </summary>
        private bool ProcessMember(char cProcess)
        {
            switch (cProcess)
            {
                case '.':
                    if (string.IsNullOrEmpty(_expressionCurrent.MemberName))
                    {
                        _expressionCurrent.MemberName = BufferClose();
                    }
                    return true;

                case '(':
                    // Only the first '(' names the member and enters argument mode, and
                    // _intBraceDepth becomes 1 for the outer call.
                    if (_intBraceDepth <= 0)
                    {
                        _expressionCurrent.MemberName = BufferClose();

                        _processState = ProcessParameters;
                    }
                    _intBraceDepth++;
                    break;

                case ' ':
                    // Allow for method names *some times* in the form: '... (...)'
                    if (_intTokenDepth == 0)
                    {
                        // Before the first '.', spaces stay in the name text, so 'Foo (1)' names
                        // the member 'Foo ' with its trailing space.
                        _sbBuffer.Append(cProcess);
                    }
                    break;

                case '\n':
                case '\r':
                case '\t':
                    //Just drop these
                    break;

                default:
                    _sbBuffer.Append(cProcess);
                    break;
            }

            return false;
        }

        private bool ProcessParameters(char cProcess)
        {
            // At depth 1 a ',' or ')' ends an argument; deeper text, such as a nested call, is
            // kept whole as one argument. An inner '(' is counted and copied at any depth.
            if (cProcess == '(')
            {
                _intBraceDepth++;
                _sbBuffer.Append(cProcess);
            }
            else if (_intBraceDepth == 1)
            {
                switch (cProcess)
                {
                    case '\n':
                    case '\r':
                    case '\t':
                    case ' ':
                        // Just drop these
                        break;

                    // An empty buffer adds nothing here. So "f('a', b)" gives two arguments, the
                    // quoted 'a' and 'b', not three, and 'f(,)' gives none.
                    case ',':
                        BufferAddParameter(false);
                        break;

                    // Quotes are recognised only at depth 1; inside a nested call they are copied
                    // as ordinary characters.
                    case '\'':
                        _processState = ProcessQuotedParameter;
                        break;

                    case ')':
                        _intBraceDepth--;
                        if (_intBraceDepth <= 0)
                        {
                            // The closing ')' adds the last argument and returns to member mode;
                            // 'f()' adds no argument because the buffer is empty.
                            BufferAddParameter(false);

                            _processState = ProcessMember;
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
                    case '\n':
                    case '\r':
                    case '\t':
                    case ' ':
                        //Just drop these
                        break;

                    case ')':
                        _intBraceDepth--;
                        // A deeper ')' is kept in the text so a nested call arrives intact. For
                        // example, 'F(G(a,b),c)' gives the arguments 'G(a,b)' and 'c'.
                        _sbBuffer.Append(')');
                        break;

                    default:
                        _sbBuffer.Append(cProcess);
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies every character, including spaces and newlines, until the next quote. There is no
        /// escape, so a quoted argument cannot contain a quote.
        /// </summary>
        private bool ProcessQuotedParameter(char cProcess)
        {
            if (cProcess == '\'')
            {
                // An empty pair of quotes still adds an argument, because the StringBuilder is
                // stored whatever its length.
                BufferAddParameterString();

                _processState = ProcessParameters;
            }
            else
            {
                _sbBuffer.Append(cProcess);
            }

            return false;
        }

        /// <summary>
        /// Signature shared by the three state methods; true means the current segment is complete.
        /// </summary>
        private delegate bool ProcessCharDelegate(char cProcess);

        /// <summary>
        /// Moves the buffer into the argument list as a plain string, which ResolveParameters later
        /// tries as a token. Empty text is skipped unless bAllowEmpty is set.
        /// </summary>
        private void BufferAddParameter(bool bAllowEmpty)
        {
            var strParam = _sbBuffer.ToString();

            _sbBuffer.Length = 0;

            if (string.IsNullOrEmpty(strParam) == false || bAllowEmpty)
            {
                _expressionCurrent.Parameters.Add(strParam);
            }
        }

        /// <summary>
        /// Stores quoted text as a StringBuilder so ResolveParameters can tell it apart from plain
        /// strings and pass it on as a literal instead of resolving it.
        /// </summary>
        private void BufferAddParameterString()
        {
            var builder = new StringBuilder(_sbBuffer.ToString());

            _sbBuffer.Length = 0;

            _expressionCurrent.Parameters.Add(builder);
        }

        private void BufferKill()
        {
            _sbBuffer.Length = 0;
        }

        private string BufferClose()
        {
            var strParam = _sbBuffer.ToString();

            _sbBuffer.Length = 0;

            return strParam;
        }

        /// <summary>
        /// Each plain string argument is tried as a token and replaced only when a non-null value
        /// comes back, so an unresolved '3' stays the text '3'. Quoted StringBuilder arguments
        /// become plain strings. With no resolver, the list is left as parsed.
        /// </summary>
        private void ResolveParameters()
        {
            if (_tokenResolverRoot != null)
            {
                for (var intLp = 0; intLp < _expressionCurrent.Parameters.Count; intLp++)
                {
                    var strParam = _expressionCurrent.Parameters[intLp] as string;
                    if (strParam != null)
                    {
                        var objResolved = _tokenResolverRoot.ResolveTokenValue(strParam);
                        if (objResolved != null)
                        {
                            _expressionCurrent.Parameters[intLp] = objResolved;
                        }
                    }
                    else
                    {
                        var builder = _expressionCurrent.Parameters[intLp] as StringBuilder;
                        if (builder != null)
                        {
                            _expressionCurrent.Parameters[intLp] = builder.ToString();
                        }
                    }
                }
            }
        }

        private readonly ITokenResolver _tokenResolverRoot;

        private readonly StringBuilder _sbBuffer = new StringBuilder();

        private readonly Expression _expressionCurrent = new Expression();

        private ProcessCharDelegate _processState;
        /// <summary>
        /// Counts the segments yielded so far; _intBraceDepth below is the parenthesis nesting,
        /// which is 1 inside the outermost argument list.
        /// </summary>
        private int _intTokenDepth;
        private int _intBraceDepth;
    }
}
