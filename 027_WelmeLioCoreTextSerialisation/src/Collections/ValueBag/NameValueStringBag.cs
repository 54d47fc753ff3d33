/*
 * A string-to-string bag in which null and empty values count as missing. Setting such a value
 * removes the key, and reading a missing key gives an empty string. The static factories build a
 * bag with culture-sensitive key comparison, optionally ignoring case. They fill it either from a
 * delimited name/value string through AddCompiledString or from a shallow XML document, where
 * child elements of the root become names and their text becomes values.
 */
using WelmeLio.Core.Text.Serialisation.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    public class NameValueStringBag : ValueBagBase<string, string>
    {
        public NameValueStringBag()
            : base(true)
        {
        }

        public NameValueStringBag(IEqualityComparer<string> equalityComparer)
            : base(true, equalityComparer)
        {
        }

        protected override string EmptyValue
        {
            get { return string.Empty; }
        }

        public bool ValueEquals(string strName, string strCompare)
        {
            // A missing name compares as an empty string, so ValueEquals("x", "") is true when x
            // is absent. Values are compared ordinally ignoring case, whatever key comparer the
            // bag uses.
            return string.Compare(_Get(strName, string.Empty), strCompare, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static NameValueStringBag FromCompiledString(string strSource, char cFieldSeparator, char cValueSeparator, bool ignoreCase = false)
        {
            NameValueStringBag valueBag = new NameValueStringBag(ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture);

            // Null or empty input returns the empty bag before AddCompiledString runs, because
            // Split on a null source would throw there.
            if (string.IsNullOrEmpty(strSource))
                return valueBag;

            // No cleaning function is passed, so values are stored exactly as split.
            valueBag.AddCompiledString(strSource, cFieldSeparator, cValueSeparator, null);

            return valueBag;
        }

        public static NameValueStringBag FromCompiledString(string strSource, char cFieldSeparator, char cValueSeparator, Func<string, string> funcClean, bool ignoreCase = false)
        {
            NameValueStringBag valueBag = new NameValueStringBag(ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture);

            if (string.IsNullOrEmpty(strSource))
                return valueBag;

            valueBag.AddCompiledString(strSource, cFieldSeparator, cValueSeparator, funcClean);

            return valueBag;
        }

        public static NameValueStringBag FromXMLString(string strSource, Func<string, string> funcClean, bool ignoreCase = false)
        {
            NameValueStringBag valueBag = new NameValueStringBag(ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture);

            bool blnMoreRecords = true;
            string strIdentifier = null;
            string strValue = null;

            if (string.IsNullOrEmpty(strSource))
                return valueBag;

            using (TextReader reader = new StringReader(strSource))
            using (XmlReader xmlSource = XmlReader.Create(reader))
            {
                // Reading stops at the end of the input or when the root element closes.
                while (blnMoreRecords && xmlSource.Read())
                {
                    switch (xmlSource.NodeType)
                    {
                        case XmlNodeType.Element:
                            // The root sits at depth 0 and is not recorded. Any deeper element
                            // start sets the current name, so a nested element replaces its
                            // parent's name.
                            if (xmlSource.Depth > 0)
                                strIdentifier = xmlSource.Name;
                            break;
                        case XmlNodeType.EndElement:
                            if (xmlSource.Depth == 0)
                                blnMoreRecords = false;
                            // Any end tag clears the name, so text that follows a child's closing
                            // tag is not stored.
                            strIdentifier = null;
                            break;
                        case XmlNodeType.Text:
                            // Only text directly inside a child of the root is taken, since that
                            // text node sits at depth 2. Example: <r><a>1</a></r> gives a = 1,
                            // while text in deeper elements is at depth 3 and is skipped.
                            if (!string.IsNullOrEmpty(strIdentifier) && xmlSource.Depth == 2)
                            {
                                strValue = xmlSource.Value;

                                if (funcClean != null)
                                    strValue = funcClean(strValue);

                                // Writes through the indexer, so a repeated element name replaces
                                // the earlier value and a value that is empty after cleaning
                                // removes the key.
                                valueBag[strIdentifier] = strValue;
                            }
                            break;
                    }
                }
            }
            return valueBag;
        }

        /// <summary>
        /// Treats empty strings as absent as well as null, for both _Set and SetValueIfMissing.
        /// </summary>
        protected override bool IsEmptyValue(string tValue)
        {
            return string.IsNullOrEmpty(tValue);
        }
    }
}
