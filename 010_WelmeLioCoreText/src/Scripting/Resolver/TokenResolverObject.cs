/*
 * Resolves token expressions against one wrapped object, which can be replaced at any time through
 * Source. Each step the ExpressionParser yields is applied to the previous result through a
 * reflection accessor cached per runtime type. While no source is set, resolution returns null and
 * listing yields no names.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Scripting.Helper;
using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Parser;

namespace WelmeLio.Core.Text.Scripting.Resolver
{
	public class TokenResolverObject : ITokenResolver
	{
		private ObjectAccessorCollection _objectAccessors;

		private Object _objectSource;

		public TokenResolverObject()
		{
		}

		public TokenResolverObject(object objectSource)
		{
			_objectSource = objectSource;
		}

		#region Properties

		public object Source
		{
			get => _objectSource;
			set => _objectSource = value; 
		}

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

		public object ResolveTokenValue(string strName)
		{
			if (_objectSource == null)
			{
				return null;
			}

			// The walk starts at the wrapped object, so the first step names a member of that
			// object rather than a source.
			object objResult = _objectSource;
			var expressionParser = new ExpressionParser(this);
			foreach (var expressionResolve in expressionParser.ProcessExpression(strName))
			{
				objResult = _ResolveObjectToken(objResult, expressionResolve);
				if (objResult == null)
				{
					// The walk stops at the first null member, and that null is returned.
					break;
				}
			}

			return objResult;
		}

		public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
		{
			if (_objectSource != null)
			{
				var parents = new Stack<Type>();
				// Names come from the source's current runtime type, so changing Source can change
				// the listed names.
				foreach (var strResult in ObjectPropertyHelper.ScanProperties(string.Empty, _objectSource.GetType(), predicateFilter, parents))
				{
					yield return strResult;
				}
			}
		}

		private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve)
		{
			object objEvaluated = null;
			if (objAnchor == null)
			{
				objEvaluated = ObjectAccessors[_objectSource.GetType()].Resolve(_objectSource, expressionResolve);
			}
			else
			{
				objEvaluated = ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
			}

			return objEvaluated;
		}
	}
}
