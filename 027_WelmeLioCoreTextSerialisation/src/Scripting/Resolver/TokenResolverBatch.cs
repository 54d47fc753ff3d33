/*
 * Holds the objects that template tokens are resolved from: unnamed sources in a list and named
 * sources in a dictionary. ResolveTokenValue has ExpressionParser split a token name into a chain
 * of expressions. It resolves the first against the roots, trying a matching name key first and
 * then the unnamed sources from newest to oldest, and each later expression against the value
 * before it. An object that implements ITokenResolver answers for itself; any other object goes
 * through an ObjectAccessor cached per runtime type. ListTokenNames walks the same sources in the
 * same order to list the names that can be resolved.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Extensions;
using WelmeLio.Core.Text.Serialisation.Scripting.Extensions;
using WelmeLio.Core.Text.Serialisation.Scripting.Helper;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Resolver
{
    public class TokenResolverBatch : ITokenResolver
    {
        // Data
        private ObjectAccessorCollection _objectAccessors;
        /// <summary>
        /// The list is searched from its end backwards, so the most recently added source wins a
        /// name clash.
        /// </summary>
        private readonly List<object> _lstObjectSources = new List<object>();
        /// <summary>
        /// Uses the default string comparer, so keys are matched case-sensitively.
        /// </summary>
        private readonly Dictionary<string, object> _dictNamedSources = new Dictionary<string, object>();
        // Constructors
        public TokenResolverBatch()
        {
        }
        // Properties
        internal ObjectAccessorCollection ObjectAccessors
        {
            get
            {
                // Created on first use and then kept, so each type's reflection lookup is reused
                // for as long as this batch lives.
                if (_objectAccessors == null)
                {
                    _objectAccessors = new ObjectAccessorCollection();
                }
                return _objectAccessors;
            }
        }
        // Methods
        public void Add(object tokenResolver)
        {
            // Remove prior instance of this source (for when Resolver.Resolve is the source of this change)
            _Remove(tokenResolver);
            // _Remove runs first, so adding an object that is already present moves it to the end
            // of the list, which gives it top priority, instead of listing it twice. It also drops
            // any names that object was stored under.
            _lstObjectSources.Add(tokenResolver);
        }
        public void Add(string strName, object tokenResolver)
        {
            // Remove prior instance of this source (for when Resolver.Resolve is the source of this change)
            _Remove(tokenResolver);
            // Overwrites any entry already under strName. The object is also taken out of the
            // unnamed list and from any other names, so afterwards it can be reached only by this
            // name.
            _dictNamedSources[strName] = tokenResolver;
        }
        public void Update(string strName, object tokenResolver)
        {
            // Unlike Add, nothing is removed first, so the same object can also stay in the list
            // or under other names.
            _dictNamedSources[strName] = tokenResolver;
        }
        public void Remove(object tokenResolver)
        {
            _Remove(tokenResolver);
        }
        public void Remove(string strName)
        {
            // Removing a name that is not present does nothing.
            _dictNamedSources.Remove(strName);
        }
        public void Clear()
        {
            _lstObjectSources.Clear();
            _dictNamedSources.Clear();
        }
        public object Source(string strName)
        {
            object objOutput;
            // Searches named sources only; a missing name gives null.
            if (_dictNamedSources.TryGetValue(strName, out objOutput))
            {
                return objOutput;
            }
            return null;
        }
        public T Source<T>(string strName)
        {
            object objOutput;
            // A stored value of another type, or a stored null, gives default(T), the same result
            // as a missing name.
            if (_dictNamedSources.TryGetValue(strName, out objOutput) && objOutput is T)
            {
                return (T)objOutput;
            }
            return default(T);
        }
        public IEnumerable<object> Sources()
        {
            // Named sources go before the objects, in case there are keyed data items of the same name as properties.
            foreach (KeyValuePair<string, object> pairItem in _dictNamedSources)
            {
                yield return pairItem.Value;
            }
            // The list is walked in reverse to match _ResolveRootToken, so the newest unnamed
            // source comes first.
            for (int intSource = _lstObjectSources.Count - 1; intSource >= 0; intSource--)
            {
                yield return _lstObjectSources[intSource];
            }
        }
        public object ResolveTokenValue(string strName)
        {
            object objInstance = null;
            ExpressionParser expParser = new ExpressionParser(this);
            foreach (ExpressionParser.Expression exEval in expParser.ProcessExpression(strName))
            {
                // objInstance starts as null, so the first expression is resolved against the root
                // sources; each later one is resolved as a member of the previous result.
                objInstance = ResolveExpressionValue(objInstance, exEval);
                // A null at any step ends the chain and null is returned, so a missing member and
                // a member holding null look the same to the caller.
                if (objInstance == null)
                {
                    break;
                }
            }
            return objInstance;
        }
        public object ResolveExpressionValue(ExpressionParser.Expression expression)
        {
            // A null root forces the search of the root sources.
            return ResolveExpressionValue(null, expression);
        }
        public object ResolveExpressionValue(object objRoot, ExpressionParser.Expression expression)
        {
            object objValue = null;
            if (objRoot == null)
            {
                objValue = _ResolveRootToken(expression);
            }
            else
            {
                objValue = _ResolveObjectToken(objRoot, expression);
            }
            return objValue;
        }
        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            // What's here that can be resolved? This will also add this resolver for recursion, too.
            foreach (KeyValuePair<string, object> pairSource in _dictNamedSources)
            {
                // Tokens from a named source get its key as a prefix: a key Clock whose object has
                // a member Date yields Clock.Date.
                foreach (string strToken in _ListTokenNames(pairSource.Value, pairSource.Key, predicateFilter))
                {
                    yield return strToken;
                }
            }
            // Extract explicit resolve token names.
            for (int intSource = _lstObjectSources.Count - 1; intSource >= 0; intSource--)
            {
                // Unnamed sources give names without a prefix, newest first, because their members
                // are reached directly as root tokens.
                object objSource = _lstObjectSources[intSource];
                // Extract properties and methods.
                foreach (string strToken in _ListTokenNames(objSource, string.Empty, predicateFilter))
                {
                    yield return strToken;
                }
            }
        }
        // Support functions
        private object _ResolveRootToken(ExpressionParser.Expression expressionResolve)
        {
            // Source names trump source objects.
            object objValue;
            // A key equal to the member name returns the stored object itself, ahead of any
            // same-named member on an unnamed source; the expression's parameters are not used.
            if (_dictNamedSources.TryGetValue(expressionResolve.MemberName, out objValue))
            {
                return objValue;
            }
            ITokenResolver trResolver;
            for (int intSource = _lstObjectSources.Count - 1; intSource >= 0; intSource--)
            {
                // most data sources will be an object with properties. But if this member is an explicit token resolver, use that instead.
                object objSource = _lstObjectSources[intSource];
                // A source that implements ITokenResolver receives only the member name; the
                // expression's parameters are not passed on to it.
                trResolver = objSource as ITokenResolver;
                if (trResolver != null)
                {
                    objValue = trResolver.ResolveTokenValue(expressionResolve.MemberName);
                }
                else
                {
                    // Any other source is read by reflection as a property, field or method,
                    // through the per-type accessor cache.
                    objValue = ObjectAccessors[objSource.GetType()].Resolve(objSource, expressionResolve);
                }
                // A null result, whether the member is missing or holds null, moves the search on
                // to the next older source.
                if (objValue != null)
                {
                    // found one.
                    return objValue;
                }
            }
            return null;
        }
        private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve)
        {
            object objValue = null;
            // Child values are split the same way as roots: a nested ITokenResolver gets only the
            // member name, and any other object is read by reflection.
            ITokenResolver trResolver = objAnchor as ITokenResolver;
            if (trResolver != null)
            {
                objValue = trResolver.ResolveTokenValue(expressionResolve.MemberName);
            }
            else
            {
                objValue = ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
            }
            return objValue;
        }
        private IEnumerable<string> _ListTokenNames(object objSource, string strPrefix, Predicate<string> predicateFilter)
        {
            ITokenResolver trResolver = objSource as ITokenResolver;
            if (trResolver != null)
            {
                // Include this resolver for token name recursion.
                foreach (string strToken in trResolver.ListTokenNames(predicateFilter))
                {
                    // Names from a nested resolver get this source's prefix; with an empty prefix
                    // they pass through unchanged.
                    yield return string.IsNullOrEmpty(strPrefix) ? strToken : strPrefix + "." + strToken;
                }
            }
            else
            {
                // standard property scan
                Stack<Type> stackDefined = new Stack<Type>();
                // Scans the runtime type of the source with an empty prefix and a new stack for
                // each source, then adds strPrefix to each name as below.
                foreach (string strToken in ObjectPropertyHelper.ScanProperties(string.Empty, objSource.GetType(), predicateFilter, stackDefined))
                {
                    yield return string.IsNullOrEmpty(strPrefix) ? strToken : strPrefix + "." + strToken;
                }
            }
        }
        /// <summary>
        /// Removes every occurrence of the object, compared with object.Equals, from both the list
        /// and the dictionary; an object that is not present leaves both unchanged.
        /// </summary>
        public void _Remove(object objRemove)
        {
            // remove from object collection
            int intIndex = 0;
            while (intIndex < _lstObjectSources.Count)
            {
                if (object.Equals(_lstObjectSources[intIndex], objRemove))
                {
                    // The index moves on only when nothing was removed. For a list holding X, X,
                    // both are removed at index 0 and neither is skipped.
                    _lstObjectSources.RemoveAt(intIndex);
                }
                else
                {
                    intIndex++;
                }
            }
            if (_dictNamedSources.Count > 0)
            {
                // remove from named array.
                foreach (string strKeyName in new List<string>(_dictNamedSources.KeysWhere((item) => object.Equals(item.Value, objRemove))))
                {
                    // The keys were copied into a list first, because removing from a Dictionary
                    // while it is being enumerated throws InvalidOperationException.
                    _dictNamedSources.Remove(strKeyName);
                }
            }
        }
    }
}
