/*
 * Holds string parameters in a ValueListBase that is given an ordinal, case-insensitive key
 * comparer, and adds value checks and parsing on top of it. Comparisons on values also ignore
 * case, and null and empty string both count as the empty value. The static parsers create a fresh
 * bag and fill it through the HTML parameter and query extension methods, and ToString writes the
 * bag back out through ToHTMLParams.
 */
using WelmeLio.Core.Text.Collections.ValueBag;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Collections.Generic;


namespace WelmeLio.Core.Text.Collections {
    /// <summary>
    /// Represents a collection of unicode parameters keyed by name.
    /// </summary>
    public class
    ParameterBag
        : ValueListBase<string, string>
    {
        #region === Constructor ==================================
        /// <summary>
        /// Constructor 
        /// </summary>
        public
        ParameterBag()
            : base(false, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Copy Constructor 
        /// </summary>
        public
        ParameterBag(
            IEnumerable<KeyValuePair<string, string>> bagCopy
            )
            : base(false, StringComparer.OrdinalIgnoreCase, bagCopy)
        {
        }
        #endregion



        public bool
        ValueEquals(
            string strName,
            string strCompare
            )
        {
            // Passes string.Empty as the fallback for the lookup, and the comparison is ordinal
            // ignoring case, so "YES" matches "yes".
            return (string.Compare(_Get(strName, string.Empty), strCompare, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public bool
        HasValue(
            string strName
            )
        {
            // A parameter that is present but holds null or an empty string does not count.
            return Contains(strName, v => !string.IsNullOrEmpty(v));
        }


        public bool
        HasAnyValue(
            string[] strName
            )
        {
            // Applies the same non-empty test as HasValue to each name in the array.
            return ContainsAny(strName, v => !string.IsNullOrEmpty(v));
        }


        public bool
        ContainsValue(
            string strName,
            string strValue
            )
        {
            return Contains(strName, v => string.Compare(v, strValue, StringComparison.OrdinalIgnoreCase) == 0);
        }


        /// <summary>
        /// Together with IsEmptyValue, this makes null and empty string both count as empty, while
        /// the empty value handed out is string.Empty.
        /// </summary>
        protected override string EmptyValue { get { return string.Empty; } }

        protected override bool IsEmptyValue(string tValue) { return string.IsNullOrEmpty(tValue); }



        public static ParameterBag
        ParseParams(
            string strSource
            )
        {
            var bag = new ParameterBag();

            bag.AddFromHTMLParams(strSource);

            return bag;
        }


        public static ParameterBag
        ParseQuery(
            string strSource,
            Func<string, string> funcDecode
            )
        {
            var bag = new ParameterBag();

            bag.AddFromHTMLQuery(strSource, funcDecode);

            return bag;
        }


        /// <summary>
        /// Overrides the ToString function.
        /// </summary>
        public override string
        ToString()
        {
            return this.ToHTMLParams();
        }

    }
}
