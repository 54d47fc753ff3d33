using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Scripting.Helper;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Resolver {
    /// <summary>
    /// Token replacement system, compatible with ASP, and extensible to accept others
    /// </summary>
    public class TokenResolverObject : ITokenResolver {
        private ObjectAccessorCollection _objectAccessors;

        private object _objectSource;

        /// <summary>
        /// Create a Token Processor to manage a one-to-one relationship between tokens and a single object
        /// </summary>
        public TokenResolverObject() {
        }

        /// <summary>
        /// Create a Token Processor to manage a one-to-one relationship between tokens and a single object
        /// </summary>
        /// <param name="objectSource">Source object to derive tokens from</param>
        public TokenResolverObject(object objectSource) {
            _objectSource = objectSource;
        }

        /// <summary>
        /// Source object from which tokens are derived
        /// </summary>
        public object Source {
            get { return _objectSource; }
            set { _objectSource = value; }
        }

        /// <summary>
        /// Accessor to manage property get lookup
        /// </summary>
        internal ObjectAccessorCollection ObjectAccessors {
            get {
                // The accessor collection is created on first use, so a resolver that is never
                // asked to resolve allocates none.
                if (_objectAccessors == null) {
                    _objectAccessors = new ObjectAccessorCollection();
                }
                return _objectAccessors;
            }
        }

        /// <summary>
        /// Resolve the name of a token to its value
        /// </summary>
        /// <param name="strName">Token name to resolve</param>
        /// <returns>Value of token, or null if token does not exist</returns>
        public object ResolveTokenValue(string strName) {
            if (_objectSource == null) {
                return null;
            }

            var objAnchor = _objectSource;

            // The parser is given this resolver so that unquoted parameters are themselves
            // resolved as tokens against the same source object.
            var parser = new ExpressionParser(this);

            // Each yielded expression is one member step, so "A.B[1]" walks A, then B, then
            // get_Item with 1, each against the previous result.
            foreach (var expression in parser.ProcessExpression(strName)) {
                //	Each expression is a MemberName and member Parameters
                objAnchor = _ResolveObjectToken(objAnchor, expression);

                //	If the result is null, there's no need to continue
                //	As the token just won't turn up anything
                if (objAnchor == null) {
                    // A null step ends the chain, so a missing member anywhere makes the whole
                    // token null rather than throwing.
                    break;
                }
            }
            return objAnchor;
        }

        /// <summary>
        /// List all the property tokens on the source object based on the predicate filter
        /// </summary>
        public IEnumerable<string> ListTokenNames(System.Predicate<string> predicateFilter) {
            // With no source there are no names to list, and the enumeration is empty rather than
            // throwing.
            if (null != _objectSource) {
                // The stack tracks the types already being scanned, which lets ScanProperties see
                // when a type nests inside itself.
                var arrParentTypes = new System.Collections.Generic.Stack<System.Type>();
                foreach (var sToken in ObjectPropertyHelper.ScanProperties(string.Empty, _objectSource.GetType(), predicateFilter, arrParentTypes)) {
                    yield return sToken;
                }
            }
        }


        /// <summary>
        /// Resolve an object token
        /// </summary>
        /// <param name="objAnchor">Source object to resolve against</param>
        /// <param name="expressionResolve">Expression containing the object token</param>
        /// <returns>Value of the token, or null if it fails to resolve</returns>
        private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve) {
            // The anchor is never null here, because the loop in ResolveTokenValue breaks on null
            // before calling again.
            object objValue = null;
            if (objAnchor == null) {
                objValue = ObjectAccessors[_objectSource.GetType()].Resolve(_objectSource, expressionResolve);
            } else {
                objValue = ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
            }
            return objValue;
        }
    }
}
