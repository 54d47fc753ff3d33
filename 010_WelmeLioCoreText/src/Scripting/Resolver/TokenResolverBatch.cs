/*
 * Resolves token expressions against a set of sources: named ones held by key, and unnamed ones
 * held in a list that is searched from the most recently added back. ResolveTokenValue resolves
 * the first step the ExpressionParser yields as a root: it tries a named key, then each unnamed
 * source in turn. Each later step is applied to the previous result, and resolution stops at the
 * first null. A source that implements ITokenResolver is given only the member name. Any other
 * source is read by reflection through an ObjectAccessor cached per runtime type.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Scripting.External;
using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Parser;

namespace WelmeLio.Core.Text.Scripting.Resolver
{
	public class TokenResolverBatch : ITokenResolver
	{
		private ObjectAccessorCollection _objectAccessors;

		private readonly List<object> _lstObjectSources = new List<object>();

		private readonly Dictionary<string, object> _dictNamedSources = new Dictionary<string, object>();

		public TokenResolverBatch()
		{
		}

		#region Properties

		/// <summary>
		/// Created on first use and kept for the life of the batch, so each type's members are
		/// scanned once. Clear does not reset this cache.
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

		#endregion

		#region Operations

		/// <summary>
		/// Any earlier entry of the same object is removed first, so re-adding moves it to the end
		/// of the list and gives it the highest priority. Example: Add(a), Add(b), Add(a) leaves
		/// the list as [b, a], and a is searched first.
		/// </summary>
		public void Add(object tokenResolver)
		{
			_Remove(tokenResolver);
			_lstObjectSources.Add(tokenResolver);
		}

		/// <summary>
		/// This also drops the object from the unnamed list and from every other key. Any different
		/// object already stored under strName is overwritten.
		/// </summary>
		public void Add(string strName, object tokenResolver)
		{
			_Remove(tokenResolver);
			_dictNamedSources[strName] = tokenResolver;
		}

		/// <summary>
		/// Unlike Add, this removes nothing else, so the same object can stay registered under
		/// other names or in the unnamed list.
		/// </summary>
		public void Update(string strName, object tokenResolver)
		{
			_dictNamedSources[strName] = tokenResolver;
		}

		public void Remove(object tokenResolver)
		{
			_Remove(tokenResolver);
		}

		/// <summary>
		/// Only this key is dropped; the same object stays in place if it is also registered
		/// unnamed or under another name.
		/// </summary>
		public void Remove(string strName)
		{
			_dictNamedSources.Remove(strName);
		}

		public void Clear()
		{
			_lstObjectSources.Clear();
			_dictNamedSources.Clear();
		}

		#endregion

		public object Source(string strName)
		{
			if(_dictNamedSources.TryGetValue(strName, out var source))
			{
				return source;
			}
			return null;
		}

		/// <summary>
		/// Returns default(T) when the name is missing or holds another type. For value types such
		/// as int, that result cannot be told apart from a stored 0.
		/// </summary>
		public T Source<T>(string strName)
		{
			if(_dictNamedSources.TryGetValue(strName, out var source) && source is T tSource)
			{
				return tSource;
			}
			return default(T);
		}

		/// <summary>
		/// The order matches ListTokenNames: named sources in dictionary order, then unnamed
		/// sources newest first.
		/// </summary>
		public IEnumerable<object> Sources()
		{
			foreach(var keyValue in _dictNamedSources)
			{
				yield return keyValue.Value;
			}
			for(int intSource = _lstObjectSources.Count - 1; intSource >= 0; intSource--)
			{
				yield return _lstObjectSources[intSource];
			}
		}

		public object ResolveTokenValue(string strName)
		{
			object objResult = null;
			var expressionParser = new ExpressionParser(this);
			foreach (var expressionResolve  in expressionParser.ProcessExpression(strName))
			{
				objResult = ResolveExpressionValue(objResult, expressionResolve);
				// A missing intermediate value ends the walk with null instead of passing a null
				// anchor on to the next step.
				if (objResult == null)
				{
					break;
				}
			}

			return objResult;
		}

		public object ResolveExpressionValue(ExpressionParser.Expression expression)
		{
			return ResolveExpressionValue(null, expression);
		}

		/// <summary>
		/// A null objRoot means the expression is looked up as a root token, not as a member of an
		/// object.
		/// </summary>
		public object ResolveExpressionValue(object objRoot, ExpressionParser.Expression expression)
		{
			object objEvaluated = null;
			if (objRoot == null)
			{
				objEvaluated = _ResolveRootToken(expression);
			}
			else
			{
				objEvaluated = _ResolveObjectToken(objRoot, expression);
			}
			return objEvaluated;
		}

		/// <summary>
		/// Names from named sources carry the key and a "." as a prefix; names from unnamed sources
		/// have no prefix.
		/// </summary>
		public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
		{
			foreach (var keyValue in _dictNamedSources)
			{
				foreach (var strToken in _ListTokenNames(keyValue.Value, keyValue.Key, predicateFilter))
				{
					yield return strToken;
				}
			}

			for (int intSource = _lstObjectSources.Count - 1; intSource >= 0; intSource--)
			{
				var objSource = _lstObjectSources[intSource];
				foreach (var strToken in _ListTokenNames(objSource, string.Empty, predicateFilter))
				{
					yield return strToken;
				}
			}
		}

		internal IEnumerable<KeyValuePair<string, object>> NamedSources()
		{
			foreach(var keySources in _dictNamedSources)
			{
				yield return keySources;
			}
		}

		internal IEnumerable<object> ObjectSources()
		{
			for (int intSource = _lstObjectSources.Count - 1; intSource >= 0; intSource--)
			{
				yield return _lstObjectSources[intSource];
			}
		}

		private object _ResolveRootToken(ExpressionParser.Expression expressionResolve)
		{
			object objResult;
			// Named sources are matched on the member name alone; any parameters on the expression
			// are ignored here.
			if (_dictNamedSources.TryGetValue(expressionResolve.MemberName, out objResult))
			{
				return objResult;
			}

			for (int intSource = _lstObjectSources.Count - 1; intSource >= 0; intSource--)
			{
				object objSource = _lstObjectSources[intSource];
				var resolver = objSource as ITokenResolver;
				if (resolver != null)
				{
					objResult = resolver.ResolveTokenValue(expressionResolve.MemberName);
				}
				else
				{
					objResult = ObjectAccessors[objSource.GetType()].Resolve(objSource, expressionResolve);
				}
				// A null result counts as "not found", so a source whose member really is null
				// falls through to older sources.
				if(objResult != null)
				{
					return objResult;
				}
			}

			return null;
		}

		private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve)
		{
			object objEvaluated = null;
			var resolverProcess = objAnchor as ITokenResolver;
			if (resolverProcess != null)
			{
				objEvaluated = resolverProcess.ResolveTokenValue(expressionResolve.MemberName);
			}
			else
			{
				objEvaluated = ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
			}
			return objEvaluated;
		}

		private IEnumerable<string> _ListTokenNames(object objSource, string strPrefix, Predicate<string> predicateFilter)
		{
			var resolver = objSource as ITokenResolver;
			if(resolver != null)
			{
				foreach (var strChild in resolver.ListTokenNames(predicateFilter))
				{
					yield return string.IsNullOrEmpty(strPrefix) ? 
										strChild :
										strPrefix + "." + strChild;
				}
			}
			else
			{
				var parents = new Stack<Type>();
				foreach (var strResult in Helper.ObjectPropertyHelper.ScanProperties(string.Empty, objSource.GetType(), predicateFilter, parents))
				{
					yield return string.IsNullOrEmpty(strPrefix) ? 
										strResult :
										strPrefix + "." + strResult;
				}
			}
		}

		/// <summary>
		/// The index advances only when nothing is removed, so adjacent duplicates all go. Example:
		/// removing a from [a, a, b] removes at index 0 twice, then keeps b.
		/// </summary>
		public void _Remove(object objRemove)
		{
			// First remove object, then remove again for all named dictionaries

			for (int intSource = 0; intSource < _lstObjectSources.Count; )
			{
				if(object.Equals(_lstObjectSources[intSource], objRemove))
				{
					_lstObjectSources.RemoveAt(intSource);
				}
				else
				{
					intSource++;
				}
			}
			// Matching keys are copied to a list first, because a Dictionary cannot be changed
			// while it is being enumerated.
			if (_dictNamedSources.Count > 0)
			{
				// Find them

				var lstRemove = new List<string>(_dictNamedSources.KeysWhere(item => object.Equals(item.Value, objRemove)));

				// Then remove them

				foreach(var strRemove in lstRemove)
				{
					_dictNamedSources.Remove(strRemove);
				}
			}
		}
	}
}
