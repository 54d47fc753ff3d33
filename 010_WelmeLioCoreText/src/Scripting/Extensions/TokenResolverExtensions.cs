/*
 * Helpers over ITokenResolver for simple scripting tests: pulling typed sources out of a batch
 * resolver, evaluating a one-operator comparison written as text, and testing a value for boolean
 * true. A comparison string is split by a regex into a path, an operator and a value. Both
 * operands are then resolved, and the result comes from Comparer.Default.
 */
using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Resolver;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Scripting.Extensions
{
    public static class TokenResolverExtensions
    {
        #region Fields

        /// <summary>
        /// Not anchored, so the first path, operator and value triple found anywhere is used, e.g.
        /// "Age &gt;= 18" gives Age, &gt;= and 18; text after the value is ignored.
        /// </summary>
        private static readonly Regex _comparison = new Regex(@"\s*(?<path>[^\s=<>!]+)\s*(?<comp>[!=<>]+)\s*(?<value>[^\s=<>!]+)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        #endregion

        #region Methods - Source

        /// <summary>
        /// Deferred iterator: yields the batch's sources that are of type T, and nothing when the
        /// resolver is not a TokenResolverBatch.
        /// </summary>
        public static IEnumerable<T> FindSource<T>(this ITokenResolver tokenResolver) where T : class
        {
            var batch = tokenResolver as TokenResolverBatch;
            if (null != batch)
            {
                foreach (var item in batch.Sources())
                {
                    var source = item as T;
                    if (null != source)
                    { 
                        yield return source;
                    }
                }
            }
        }

        #endregion

        #region Methods - Evaluate

        public static bool EvaluateComparision(this ITokenResolver tokenResolver, string strExpression)
        {
            // A null expression is matched as empty, which fails and gives false.
            var match = _comparison.Match(strExpression ?? string.Empty);
            if (match.Success)
            {
                var strLeft = match.Groups["path"].Value;
                var strComp = match.Groups["comp"].Value;
                var strRight = match.Groups["value"].Value;

                return tokenResolver.EvaluateComparision(strLeft, strComp, strRight);
            }
            return false;
        }

        public static bool EvaluateComparision(this ITokenResolver tokenResolver, string strLeftProperty, string strComparision, string strRightProperty)
        {
            bool bRet = false;

            var objLeft = tokenResolver.ResolveTokenValue(strLeftProperty);
            var objRight = tokenResolver.ResolveTokenValue(strRightProperty);
            // When the right side resolves to null but the left does not, the right side's literal
            // text is converted to the left value's runtime type, e.g. a left int 20 and a right
            // "18" give 18; a failed conversion gives false.
            if (null == objRight && null != objLeft)
            {
                try
                {
                    objRight = Convert.ChangeType(strRightProperty, objLeft.GetType());
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else if (null == objRight)
            {
                // With no left value to give a type, the right side is kept as a string literal.
                objRight = strRightProperty;
            }

            int intComp;
            try
            {
                // Comparer.Default treats null as less than any value and throws ArgumentException
                // for operands it cannot compare, such as an int against a string; such failures
                // give false.
                intComp = Comparer.Default.Compare(objLeft, objRight);
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            // Operators not listed, such as "=<", which the regex also accepts, leave the result
            // false.
            switch (strComparision)
            {
                case "==":
                case "=":
                    bRet = 0 == intComp;
                    break;
                case "<>":
                case "!=":
                    bRet = 0 != intComp;
                    break;
                case "<":
                    bRet = 0 > intComp;
                    break;
                case "<=":
                    bRet = 0 >= intComp;
                    break;
                case ">":
                    bRet = 0 < intComp;
                    break;
                case ">=":
                    bRet = 0 <= intComp;
                    break;
            }
            return bRet;

        }

        public static bool EvaluateCondition(this ITokenResolver tokenResolver, string strCondition)
        {
            // Only a boxed bool true counts; null, strings such as "true" and other types give
            // false.
            var objValue = tokenResolver.ResolveTokenValue(strCondition);
            return (objValue is bool && (bool)objValue);
        }

        #endregion
    }
}
