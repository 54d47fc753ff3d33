using System;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.Text.Serialisation.Markup.Extensions;

namespace WelmeLio.Core.Text.Serialisation.Markup.Common
{

    /// <summary>
    /// Represents variable assignments [for use a parameters to templates].
    /// </summary>
    /// <seealso cref="WelmeLio.Core.Text.Serialisation.Collections.ValueBag.ValueListBase&lt;System.String, System.String&gt;" />
    public class ParameterBag : ValueListBase<string, string>
    {


        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterBag"/> class.
        /// </summary>
        public ParameterBag() : base(false, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Gets the value that represents an empty value.
        /// </summary>
        protected override string EmptyValue { get { return string.Empty; } }


        /// <summary>
        /// Determines whether the current value constitutes an empty value.
        /// </summary>
        /// <param name="tValue">The t value.</param>
        /// <returns></returns>
        protected override bool IsEmptyValue(string tValue)
        {
            // Null and the empty string both count as empty, so a bare attribute (null value) and
            // an explicitly empty one are treated alike here.
            return string.IsNullOrEmpty(tValue);
        }

        /// <summary>
        /// Combines the name and value of the current item as a string.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Renders as space-separated name="value" attributes, so printing a bag yields markup
            // attribute text rather than a type name.
            return this.ToHTMLParams();
        }

        /// <summary>
        /// Safely compares the value of the named value to the supplied value.
        /// </summary>
        /// <param name="strName">Name of the STR.</param>
        /// <param name="strCompare">The STR compare.</param>
        /// <returns></returns>
        public bool ValueEquals(string strName, string strCompare)
        {
            // A missing name is compared as the empty string, so ValueEquals(name, "") is true
            // both for an absent name and for an empty value.
            return (string.Compare(_Get(strName, string.Empty), strCompare, StringComparison.InvariantCultureIgnoreCase) == 0);
        }


        /// <summary>
        /// Determines whether the specified name has value.
        /// </summary>
        /// <param name="strName">Name of the STR.</param>
        /// <returns>
        ///   <c>true</c> if the specified name has value; otherwise, <c>false</c>.
        /// </returns>
        public bool HasValue(string strName)
        {
            // Lookup goes through the bag's indexer; names match case-insensitively because the
            // constructor passes OrdinalIgnoreCase.
            string strValue = this[strName];
            return (!string.IsNullOrEmpty(strValue));
        }

        /// <summary>
        /// Determines whether [contains] the specified STR name; and is of a given value.
        /// </summary>
        /// <param name="strName">Name of the STR.</param>
        /// <param name="strValue">The STR value.</param>
        /// <returns>
        ///   <c>true</c> if the specified STR name contains value; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsValue(string strName, string strValue)
        {
            string strCurValue = this[strName];

            // A name present with no value (a bare attribute) reads as null and never matches, not
            // even an empty strValue.
            if (strCurValue == null) return false;

            return (string.Compare(strCurValue, strValue, StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Takes a delimited string of HTML parameters of the form:
        /// name1="value1" name2="value2" ....
        /// where the string is delimited by space, and may be quoted single or double.
        /// </summary>
        /// <param name="strSource">The HTML Params string.</param>
        /// <returns></returns>
        public static ParameterBag ParseParams(string strSource)
        {
            ParameterBag parameterBag = new ParameterBag();
            // A null or empty source yields an empty bag rather than an error.
            parameterBag.AddFromHTMLParams(strSource);
            return parameterBag;
        }


        /// <summary>
        /// Parses the query string into the list.
        /// </summary>
        /// <param name="strSource">Contents of the query string, this may include the `?`, but doesn't have to.</param>
        /// <param name="funcDecode"></param>
        public static ParameterBag ParseQuery(string strSource, Func<string, string> funcDecode)
        {
            ParameterBag parameterBag = new ParameterBag();
            // The decoder is applied to every name and value, so funcDecode must not be null
            // unless the source is null or empty.
            parameterBag.AddFromHTMLQuery(strSource, funcDecode);
            return parameterBag;
        }

    }
}
