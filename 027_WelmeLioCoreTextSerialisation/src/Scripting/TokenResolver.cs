/*
 * Resolves dotted token paths against a registry of source objects: sources registered under a
 * name, and unnamed sources kept newest first. ResolveTokenValue parses the path with
 * ExpressionParser and finds the first segment among the sources. It then resolves each later
 * segment against the value the previous one returned, stopping at the first null. A source that
 * is itself an ITokenResolver is asked by member name; any other object is read by reflection
 * through a per-Type ObjectAccessor cached in ObjectAccessors. ListTokenNames walks the same
 * sources to list the paths they offer.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Extensions;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Specialised;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    public class TokenResolver : ITokenResolver
    {
        public TokenResolver()
        {
        }

        /// <summary>
        /// Created on first use and shared by every reflection lookup of this resolver.
        /// </summary>
        internal ObjectAccessorCollection ObjectAccessors
        {
            get
            {
                if (_objectAccessors == null)
                {
                    _objectAccessors = new ObjectAccessorCollection();
                }
                return _objectAccessors;
            }
        }

        /// <summary>
        /// Removes every earlier registration of the object, named or not, then puts it first so it
        /// is searched before older unnamed sources.
        /// </summary>
        public void Add(object tokenResolver)
        {
            _Remove(tokenResolver);

            _lstObjectSources.Insert(0, tokenResolver);
        }

        /// <summary>
        /// The object ends up only under this name, and an existing source under the same name is
        /// replaced.
        /// </summary>
        public void Add(string strName, object tokenResolver)
        {
            _Remove(tokenResolver);

            _dictNamedSources[strName] = tokenResolver;
        }

        /// <summary>
        /// Unlike Add, this leaves other registrations of the object in place, so one object may
        /// appear under several names or in the unnamed list too.
        /// </summary>
        public void Update(string strName, object tokenResolver)
        {
            _dictNamedSources[strName] = tokenResolver;
        }

        public void Remove(object tokenResolver)
        {
            _Remove(tokenResolver);
        }

        public void Remove(string strName)
        {
            _dictNamedSources.Remove(strName);
        }

        public void Clear()
        {
            _lstObjectSources.Clear();
            _dictNamedSources.Clear();
        }

        /// <summary>
        /// Named sources come first, then the unnamed ones in search order, newest first.
        /// </summary>
        public IEnumerable<object> Sources()
        {
            foreach (var keyValuePair in _dictNamedSources)
            {
                yield return keyValuePair.Value;
            }

            foreach (var lstObjectSource in _lstObjectSources)
            {
                yield return lstObjectSource;
            }
        }

        /// <summary>
        /// Resolves a token name in the current token resolver.
        /// </summary>
        /// <param name="strName">The name of the value to resolve in the context.</param>
        /// <returns>The resolved value, or <c>null</c> if it was not found.</returns>
        public object ResolveTokenValue(string strName)
        {
            object objValue = null;
            // The parser is given this resolver, so each plain argument of a segment is itself
            // resolved as a token path, recursively and with a fresh parser, which keeps nested
            // resolutions from sharing parser state.
            var expressionParser = new ExpressionParser(this);

            // Note: Each member may either be, the name of a resolvable source, or the name of a property or method on the 
            //  QualifiedMember of the previous expression...
            foreach (var expression in expressionParser.ProcessExpression(strName))
            {
                // Look in ourself first for well known contexts, then for ObjectTokenResolvers...
                objValue = ResolveExpressionValue(objValue, expression);

                if (objValue == null)
                {
                    // Bale if we don't resolve anything here... no case to continue, as we dont have a context for the next expression...
                    break;
                }
            }

            return objValue;
        }

        public object ResolveExpressionValue(ExpressionParser.Expression expression)
        {
            return ResolveExpressionValue(null, expression);
        }

        /// <summary>
        /// A null objRoot means the segment is the first one and is looked up among the registered
        /// sources; otherwise it is a member of objRoot.
        /// </summary>
        public object ResolveExpressionValue(object objRoot, ExpressionParser.Expression expression)
        {
            object objResolved = null;

            if (objRoot == null)
            {
                objResolved = _ResolveRootToken(expression);
            }
            else
            {
                objResolved = _ResolveObjectToken(objRoot, expression);
            }

            return objResolved;
        }

        /// <summary>
        /// Names from a named source are prefixed with its key, so a source under 'User' with a
        /// string property Name lists 'User.Name'; unnamed sources list bare names.
        /// </summary>
        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            foreach (var namedSource in _dictNamedSources)
            {
                foreach (var strName in _ListTokenNames(namedSource.Value, namedSource.Key, predicateFilter))
                {
                    yield return strName;
                }
            }

            foreach (var objectSource in _lstObjectSources)
            {
                foreach (var strName in _ListTokenNames(objectSource, string.Empty, predicateFilter))
                {
                    yield return strName;
                }
            }
        }

        #region [Internal...]

        private object _ResolveRootToken(ExpressionParser.Expression expressionResolve)
        {
            // Lookup context tokens first...
            object objResolved;
            // A name match returns the stored value even when it is null, which then ends the
            // resolution without trying the unnamed sources.
            if (_dictNamedSources.TryGetValue(expressionResolve.MemberName, out objResolved))
            {
                return objResolved;
            }

            // Look in token resolver for resolving
            foreach (var objectSource in _lstObjectSources)
            {
                {
                    var tokenResolver = objectSource as ITokenResolver;
                    if (tokenResolver != null)
                    {
                        // An ITokenResolver receives only the member name, so call arguments on
                        // this segment are not passed to it.
                        objResolved = tokenResolver.ResolveTokenValue(expressionResolve.MemberName);
                    }
                    else
                    {
                        objResolved = ObjectAccessors[objectSource.GetType()].Resolve(objectSource, expressionResolve);
                    }

                    // The first non-null result wins, so a newer unnamed source hides the same
                    // member on older ones.
                    if (objResolved != null)
                    {
                        return objResolved;
                    }
                }
            }

            return null;
        }

        private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve)
        {
            object objResolved = null;

            // Look in token resolver for resolving
            {
                var tokenResolver = objAnchor as ITokenResolver;
                if (tokenResolver != null)
                {
                    objResolved = tokenResolver.ResolveTokenValue(expressionResolve.MemberName);
                }
                else
                {
                    objResolved = ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
                }
            }

            return objResolved;
        }

        /// <summary>
        /// Uses an ITokenResolver's own listing. For plain objects, it walks public properties with
        /// ObjectTokenResolver.ScanProperties, which expands object-typed properties and lists leaf
        /// paths.
        /// </summary>
        private IEnumerable<string> _ListTokenNames(object objSource, string strPrefix, Predicate<string> predicateFilter)
        {
            var tokenResolver = objSource as ITokenResolver;
            if (tokenResolver != null)
            {
                foreach (var strName in tokenResolver.ListTokenNames(predicateFilter))
                {
                    yield return string.IsNullOrEmpty(strPrefix) ? strName : strPrefix + "." + strName;
                }
            }
            else
            {
                var stkTree = new Stack<Type>();

                foreach (var strName in ObjectTokenResolver.ScanProperties(string.Empty, objSource.GetType(), predicateFilter, stkTree))
                {
                    yield return string.IsNullOrEmpty(strPrefix) ? strName : strPrefix + "." + strName;
                }
            }
        }

        #endregion

        #region [Public...]

        /// <summary>
        /// Removes the object, compared with Equals, from the unnamed list and from every name that
        /// holds it.
        /// </summary>
        public void _Remove(object objRemove)
        {
            for (var intLp = 0; intLp < _lstObjectSources.Count; )
            {
                if (Equals(_lstObjectSources[intLp], objRemove))
                {
                    _lstObjectSources.RemoveAt(intLp);
                }
                else
                {
                    // The index advances only when nothing was removed, so adjacent duplicates are
                    // all removed.
                    intLp++;
                }
            }

            if (_dictNamedSources.Count > 0)
            {
                // The matching keys are copied into a list first, so the dictionary is not
                // modified while its keys are still being enumerated.
                foreach (var strName in new List<string>(_dictNamedSources.KeysWhere(item => Equals(item.Value, objRemove))))
                {
                    _dictNamedSources.Remove(strName);
                }
            }
        }

        #endregion

        #region [Members...]

        private ObjectAccessorCollection _objectAccessors;

        /// <summary>
        /// Unnamed sources in search order, with index 0 the most recently added.
        /// </summary>
        private readonly List<object> _lstObjectSources = new List<object>();
        /// <summary>
        /// Named sources keyed by the first path segment, using the default case-sensitive string
        /// comparison.
        /// </summary>
        private readonly Dictionary<string, object> _dictNamedSources = new Dictionary<string, object>();

        #endregion
    }
}
