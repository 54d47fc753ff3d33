using System;
using System.Collections.Generic;

using WelmeLio.Core.Text.Serialisation.Scripting.Helper;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Resolver {
	/// <summary>
	/// Token replacement system for a given source type
	/// </summary>
	/// <typeparam name="T">Type of parameter to extract tokens from</typeparam>
	public class TypedObjectTokenResolver<T> {
		private ObjectAccessorCollection _objectAccessors;

		/// <summary>
		/// Create a Token Processor to manage a one-to-one relationship between tokens and a single object
		/// </summary>
		public TypedObjectTokenResolver() {
		}

		/// <summary>
		/// The System.Type of the source being used
		/// </summary>
		public Type TypeSource {
			get { return typeof(T); }
		}

		/// <summary>
		/// Accessor to manage property get lookup
		/// </summary>
		internal ObjectAccessorCollection ObjectAccessors {
			get {
				if (_objectAccessors == null) {
					_objectAccessors = new ObjectAccessorCollection();
				}
				return _objectAccessors;
			}
		}

		/// <summary>
		/// Resolve a token against a source object
		/// </summary>
		/// <param name="tSource">Source object from which to resolve the token</param>
		/// <param name="strName">Token name to resolve</param>
		/// <returns>Value of token or null if token doesn't exist</returns>
		public object ResolveTokenValue(T tSource, string strName) {
			// A null source gives null for any token name, in the same way that a null step does
			// partway along a chain.
			if (null == tSource) {
				return null;
			}

			var anchorobject = (object)tSource;
			// No root resolver is passed, so parameters are left as the parser produced them:
			// unquoted ones stay raw strings, and quoted ones stay StringBuilder instances.
			var parser = new ExpressionParser(null);

			foreach (var expression in parser.ProcessExpression(strName)) {
				//	Each expression is a MemberName and member Parameters
				anchorobject = _ResolveObjectToken(anchorobject, expression);

				//	If the result is null, there's no need to continue
				//	As the token just won't turn up anything
				if (anchorobject == null) {
					break;
				}
			}
			return anchorobject;
		}

		/// <summary>
		/// List all the properties tokenable on the type based on the predicate filter
		/// </summary>
		public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter) {
			// The listing works from typeof(T) alone, so no instance is needed and names come from
			// the declared type, not a runtime subclass.
			var arrParentTypes = new Stack<Type>();

			foreach (var sToken in ObjectPropertyHelper.ScanProperties(string.Empty, typeof(T), predicateFilter, arrParentTypes)) {
				yield return sToken;
			}
		}

		/// <summary>
		/// Resolve an object token
		/// </summary>
		/// <param name="objAnchor">Source object to resolve against</param>
		/// <param name="expressionResolve">Expression containing the object token</param>
		/// <returns>Value of the token, or null if it fails to resolve</returns>
		private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve) {
			// The caller guarantees the anchor is non-null, because ResolveTokenValue checks the
			// source and breaks on null results.
			return ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
		}
	}
}
