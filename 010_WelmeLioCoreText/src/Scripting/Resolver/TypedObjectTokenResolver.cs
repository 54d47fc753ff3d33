/*
 * Resolves token expressions against an instance of T that is passed in on each call, so one
 * resolver can serve many objects. ListTokenNames scans typeof(T) itself and needs no instance.
 * Each step is applied through a reflection accessor cached per runtime type, and the walk stops
 * at the first null.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Scripting.Helper;
using WelmeLio.Core.Text.Scripting.Parser;

namespace WelmeLio.Core.Text.Scripting.Resolver
{
	public class TypedObjectTokenResolver<T>
	{
		private ObjectAccessorCollection _objectAccessors;

		public TypedObjectTokenResolver()
		{
		}

		#region Properties

		public Type TypeSource => typeof(T);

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

		public object ResolveTokenValue(T tSource, string strName)
		{
			if (tSource == null)
			{
				return null;
			}

			object objResult = tSource;
			var expressionParser = new ExpressionParser(null);
			foreach (var expressionResolve in expressionParser.ProcessExpression(strName))
			{
				objResult = _ResolveObjectToken(objResult, expressionResolve);
				if (objResult == null)
				{
					break;
				}
			}

			return objResult;
		}

		public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
		{
			var parents = new Stack<Type>();
			foreach (var strResult in ObjectPropertyHelper.ScanProperties(string.Empty, typeof(T), predicateFilter, parents))
			{
				yield return strResult;
			}
		}

		private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve)
		{
			// The accessor is keyed on the runtime type of the anchor. So for a subclass of T,
			// members declared on the subclass resolve even though ListTokenNames lists only T's
			// members.
			return ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
		}
	}
}
