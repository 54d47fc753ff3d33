/*
 * Evaluates template conditions against values resolved by a token resolver. A comparison string
 * is split by a regex into a left path, an operator and a right value, and both sides are
 * resolved. When the right side does not resolve, it is converted to the left value's type. The
 * Comparer.Default result is then mapped onto the operator. FindSource yields the sources of a
 * given type held by a TokenResolverBatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Extensions
{
	public static class TokenResolverExtensions
	{
		/// <summary>
		/// Example: "Count &gt;= 3" gives path "Count", comp "&gt;=" and value "3"; whitespace and
		/// the characters = &lt; &gt; ! cannot appear inside path or value.
		/// </summary>
		private static readonly Regex _comparison = new Regex(@"\s*(?<path>[^\s=<>!]+)\s*(?<comp>[!=<>]+)\s*(?<value>[^\s=<>!]+)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

		public static IEnumerable<T> FindSource<T>(this ITokenResolver tokenResolver) where T : class
		{
			// A resolver that is not a TokenResolverBatch yields nothing.
			var bResolver = tokenResolver as TokenResolverBatch;
			if (bResolver != null)
			{
				foreach (var one in bResolver.Sources())
				{
					var tRef = one as T;
					if (tRef != null)
					{
						yield return tRef;
					}
				}
			}
		}

		public static bool EvaluateComparision(this ITokenResolver tokenResolver, string strExpression)
		{
			var mComparison    = _comparison.Match(strExpression ?? string.Empty);
			if (!mComparison.Success)
			{
				// Text without an operator, including null, evaluates to false.
				return false;
			}

			var strLeftProperty   = mComparison.Groups["path"].Value;
			var strComparision    = mComparison.Groups["comp"].Value;
			var strRightProperty  = mComparison.Groups["value"].Value;
			
			return EvaluateComparision(tokenResolver, strLeftProperty, strComparision, strRightProperty);
		}

		public static bool EvaluateComparision(this ITokenResolver tokenResolver, string strLeftProperty, string strComparision, string strRightProperty)
		{
			bool	outResult            = false;

			var	left                 = tokenResolver.ResolveTokenValue(strLeftProperty);
			var	right                = tokenResolver.ResolveTokenValue(strRightProperty);
			
			if (right == null && left != null)
			{
				try
				{
					// The right text is an unresolved literal, so it is converted to the left
					// value's runtime type; e.g. an int left of 5 and "3" gives the int 3. A
					// failed conversion makes the comparison false.
					right = Convert.ChangeType(strRightProperty, left.GetType());
				}
				catch (Exception)
				{
					return false;
				}
			}
			else if (right == null)
			{
				// With no left value to give a type, the right side is kept as a string literal.
				right = strRightProperty;
			}

			int intResult;
			try
			{
				// Comparer.Default throws ArgumentException for values that cannot be compared
				// with each other; such pairs evaluate as false instead of failing the render.
				intResult = Comparer.Default.Compare(left, right);
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
			// An operator not listed here, e.g. "=>", leaves the result false.
			switch (strComparision)
			{
			case "==":
			case "=":
				outResult   = (intResult == 0);
				break;
			case "<>":
			case "!=":
				outResult   = (intResult != 0);
				break;
			case "<":
				outResult   = (intResult < 0);
				break;
			case "<=":
				outResult   = (intResult <= 0);
				break;
			case ">":
				outResult   = (intResult > 0);
				break;
			case ">=":
				outResult   = (intResult >= 0);
				break;
			}

			return outResult;
		}

		public static bool EvaluateCondition(this ITokenResolver tokenResolver, string strCondition)
		{
			var objValue      = tokenResolver.ResolveTokenValue(strCondition);

			// Only a resolved boolean true passes; null and non-boolean values such as 1 or "true"
			// count as false.
			return (objValue is bool && (bool)objValue == true);
		}
	}
}
