using System;
using System.Collections.Generic;
using System.Reflection;
using WelmeLio.Core.Text.Scripting.Parser;

namespace WelmeLio.Core.Text.Scripting.Resolver
{
	/// <summary>
	/// Caches a type's members by name for reflection-based token lookup; built on first use and
	/// not locked.
	/// </summary>
	public class ObjectAccessor
	{
		private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		private readonly Type _tSource;

		private Dictionary<string, PropertyInfo> _properties;

		private Dictionary<string, FieldInfo> _fields;

		private Dictionary<string, List<MethodInfo>> _methods;

		public ObjectAccessor(Type tSource)
		{
			_tSource = tSource;
		}

		public Type Source => _tSource;

		public object Resolve(object objSource, ExpressionParser.Expression expressionResolve)
		{
			if (objSource == null || expressionResolve == null)
			{
				return null;
			}

			EnsureMembers();

			// Properties and fields are considered only for calls without parameters; a token with
			// arguments always binds to a method.
			if (expressionResolve.Parameters.Count == 0)
			{
				PropertyInfo pInfo;
				if (_properties.TryGetValue(expressionResolve.MemberName, out pInfo))
				{
					return pInfo.GetValue(objSource, null);
				}

				FieldInfo fInfo;
				if (_fields.TryGetValue(expressionResolve.MemberName, out fInfo))
				{
					return fInfo.GetValue(objSource);
				}
			}

			List<MethodInfo> methods;
			if (!_methods.TryGetValue(expressionResolve.MemberName, out methods))
			{
				return null;
			}

			// Use the first overload whose arity matches the call and whose 
			// rehydrated parameters fit the method signature. This lets a single
			// token bind against multiple set evaluation paths whose method
			// arguments tolerate different property types, falling back to the
			// first method with the matching arity when none rehydrate cleanly.

			MethodInfo matched = null;
			object[] matchedParameters = null;
			foreach (var method in methods)
			{
				// Exact match wins and stops the search; otherwise the first overload that
				// converts successfully is kept as fallback, and later converting matches do not
				// replace it.
				object[] candidate = MatchParameters(method, expressionResolve, exactOnly: true);
				if (candidate != null)
				{
					matched = method;
					matchedParameters = candidate;
					break;
				}

				// Keep the first arity-matching method as a fallback so behaviour
				// for existing single-method tokens is unchanged

				if (matchedParameters == null)
				{
					candidate = MatchParameters(method, expressionResolve, exactOnly: false);
					if (candidate != null)
					{
						matched = method;
						matchedParameters = candidate;
					}
				}
			}

			if (matched == null)
			{
				return null;
			}

			// Keep the rehydrated values on the Expression so callers that enumerate
			// properties see the shape that will actually run

			for (int Index = 0; Index < matchedParameters.Length; Index++)
			{
				// Overwrites the expression's parameters with the converted values, so the
				// expression is changed by resolving it.
				expressionResolve.Parameters[Index] = matchedParameters[Index];
			}

			// Exceptions thrown by the invoked method are not caught here.
			return matched.Invoke(objSource, matchedParameters);
		}

		// True if the source declares the member named on the given expression as
		// either a property, a field, or one of its methods. Parameters on the
		// expression are not considered -- the member must exist at all

		public bool HasMember(ExpressionParser.Expression expression)
		{
			if (expression == null || string.IsNullOrEmpty(expression.MemberName))
			{
				return false;
			}

			EnsureMembers();

			if (expression.Parameters.Count == 0)
			{
				if (_properties.ContainsKey(expression.MemberName))
				{
					return true;
				}

				if (_fields.ContainsKey(expression.MemberName))
				{
					return true;
				}
			}

			// A name with parameters only matches methods, even when a property of that name
			// exists.
			return _methods.ContainsKey(expression.MemberName);
		}

		// Type of the member named on the given expression (property type, field
		// type or first method overload's return type), or null if not declared

		public Type MemberType(ExpressionParser.Expression expression)
		{
			if (expression == null || string.IsNullOrEmpty(expression.MemberName))
			{
				return null;
			}

			EnsureMembers();

			if (expression.Parameters.Count == 0)
			{
				PropertyInfo pInfo;
				if (_properties.TryGetValue(expression.MemberName, out pInfo))
				{
					return pInfo.PropertyType;
				}

				FieldInfo fInfo;
				if (_fields.TryGetValue(expression.MemberName, out fInfo))
				{
					return fInfo.FieldType;
				}
			}

			if (_methods.TryGetValue(expression.MemberName, out var methods) && methods.Count > 0)
			{
				// With several overloads, the first one reflection returned decides the type,
				// which may differ from the overload Resolve actually calls.
				return methods[0].ReturnType;
			}

			return null;
		}

		private void EnsureMembers()
		{
			if (_properties != null)
			{
				return;
			}

			_properties = new Dictionary<string, PropertyInfo>(StringComparer.Ordinal);
			_fields = new Dictionary<string, FieldInfo>(StringComparer.Ordinal);
			_methods = new Dictionary<string, List<MethodInfo>>(StringComparer.Ordinal);

			foreach (var propertyInfo in _tSource.GetProperties(MemberFlags))
			{
				// Only the first member of a given name is kept, so hidden or overridden
				// duplicates do not throw on Add.
				if (!_properties.ContainsKey(propertyInfo.Name))
				{
					_properties.Add(propertyInfo.Name, propertyInfo);
				}
			}

			foreach (var fieldInfo in _tSource.GetFields(MemberFlags))
			{
				if (!_fields.ContainsKey(fieldInfo.Name))
				{
					_fields.Add(fieldInfo.Name, fieldInfo);
				}
			}

			foreach (var methodInfo in _tSource.GetMethods(MemberFlags))
			{
				if (!_methods.TryGetValue(methodInfo.Name, out var overloads))
				{
					overloads = new List<MethodInfo>();
					_methods.Add(methodInfo.Name, overloads);
				}
				overloads.Add(methodInfo);
			}
		}

		// Attempts to shape the expression parameters so they fit the method's
		// declared parameter types. With exactOnly set a parameter will only
		// accept values which already match the declared type, so a method
		// declaring a numeric explicitly binds against that overload. Without
		// exactOnly, a string parameter is allowed to fall back to a straight
		// conversion of the raw value.
		//
		// Returns null if the method cannot service the given parameters

		private static object[] MatchParameters(MethodInfo methodInfo, ExpressionParser.Expression expressionResolve, bool exactOnly)
		{
			var mi = methodInfo.GetParameters();
			if (mi.Length != expressionResolve.Parameters.Count)
			{
				return null;
			}

			var values = new object[mi.Length];
			try
			{
				for (var intIndex = 0; intIndex < mi.Length; intIndex++)
				{
					object value = expressionResolve.Parameters[intIndex];
					Type miType = mi[intIndex].ParameterType;

					// Null fits reference types and Nullable<T> only; a plain value type rejects
					// the method.
					if (value == null)
					{
						if (miType.IsValueType && Nullable.GetUnderlyingType(miType) == null)
						{
							return null;
						}
						values[intIndex] = null;
						continue;
					}

					Type valueType = value.GetType();
					if (valueType == miType || miType.IsAssignableFrom(valueType))
					{
						values[intIndex] = value;
						continue;
					}

					// In exact mode, refuse to coerce (so typed overloads win
					// over the converting one). In fallback mode, only string
					// values are converted.

					if (exactOnly || !(value is string))
					{
						return null;
					}

					// Only string values are converted; a failed conversion is caught below and
					// rejects the method instead of throwing.
					values[intIndex] = Convert.ChangeType(value, miType);
				}
			}
			catch (Exception)
			{
				return null;
			}

			return values;
		}
	}
}
