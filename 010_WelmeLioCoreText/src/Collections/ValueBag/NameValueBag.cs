/*
 * Defines two concrete ValueBagBase bags keyed by string, both created with remove-empty on, so
 * storing an empty value deletes the key instead of keeping it. NameValueBagObject treats null as
 * empty; NameValueStringBag treats null and empty string as empty and returns string.Empty through
 * the indexer for a missing key. NameValueStringBag can also be built from a separator-delimited
 * string or from a flat XML document. Its factories use current-culture key comparers, ignoring
 * case only when ignoreCase is set.
 */
using WelmeLio.Core.Text.Collections.ValueBag.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace WelmeLio.Core.Text.Collections.ValueBag {

    public class
    NameValueBagObject
        : ValueBagBase<string, object>
    {
        #region === Constructor ==================================
        /// <summary>
        /// Constructor 
        /// </summary>
        public
        NameValueBagObject()
            : base(true)
        {
        }
        #endregion

        #region === Copy Constructor ==================================
        /// <summary>
        /// Copy Constructor 
        /// </summary>
        public
        NameValueBagObject(
            NameValueBagObject valueBagCopy
            )
            : base(true, valueBagCopy)
        {
        }
        #endregion

    }


    public class
    NameValueStringBag
        : ValueBagBase<string, string>
    {
        #region === Constructor ==================================
        /// <summary>
        /// Constructor 
        /// </summary>
        public
        NameValueStringBag()
            : base(true)
        {
        }

        public
        NameValueStringBag(
            IEqualityComparer<string> equalityComparer
            )
            : base(true, equalityComparer)
        {
        }
        #endregion



        public bool
        ValueEquals(
            string strName,
            string strCompare
            )
        {
            // A missing name falls back to string.Empty, so ValueEquals(name, "") is true when the
            // name is absent; the comparison ignores case ordinally.
            return (string.Compare(_Get(strName, string.Empty), strCompare, StringComparison.OrdinalIgnoreCase) == 0);
        }


        protected override string EmptyValue { get { return string.Empty; } }

        /// <summary>
        /// With remove-empty on, _Set drops the key for null or "", so such values are never
        /// stored.
        /// </summary>
        protected override bool IsEmptyValue(string tValue) { return string.IsNullOrEmpty(tValue); }



        public static NameValueStringBag
        FromCompiledString(
            string strSource,
            char cFieldSeparator,
            char cValueSeparator,
            bool ignoreCase = false
            )
        {
            NameValueStringBag bag = new NameValueStringBag(ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture);

            // Null or empty input yields an empty bag without calling the parser.
            if (string.IsNullOrEmpty(strSource))
                return bag;

            // Passing null for the cleaner is the only difference from the overload below.
            bag.AddCompiledString(strSource, cFieldSeparator, cValueSeparator, null);

            return bag;
        }


        public static NameValueStringBag
        FromCompiledString(
            string strSource,
            char cFieldSeparator,
            char cValueSeparator,
            Func<string, string> funcClean,
            bool ignoreCase = false
            )
        {
            NameValueStringBag bag = new NameValueStringBag(ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture);

            if (string.IsNullOrEmpty(strSource))
                return bag;

            bag.AddCompiledString(strSource, cFieldSeparator, cValueSeparator, funcClean);

            return bag;
        }


        public static NameValueStringBag
        FromXMLString(
            string strSource,
            Func<string, string> funcClean,
            bool ignoreCase = false
            )
        {
            NameValueStringBag bag = new NameValueStringBag(ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture);

            string strCurrentElement = null;
            string strCurrentValue = null;
            bool bMoreToRead = true;

            if (string.IsNullOrEmpty(strSource))
                return bag;



            using (TextReader reader = new StringReader(strSource))
            {
                using (XmlReader xml = XmlReader.Create(reader))
                {
                    // bMoreToRead lets the loop stop at the root's closing tag, so anything after
                    // it is not read.
                    while (bMoreToRead && xml.Read())
                    {
                        switch (xml.NodeType)
                        {
                            case XmlNodeType.Element:
                                // The root element at depth 0 is never taken as a name, so only
                                // elements inside it become keys.
                                if (xml.Depth > 0)
                                    strCurrentElement = xml.Name;
                                break;

                            case XmlNodeType.Text:
                                // Only text directly inside a child of the root, at depth 2, is
                                // stored; text of deeper nested elements sits at depth 3 or more
                                // and is skipped. For "<r><a>1</a><b>x</b></r>" the bag gets a=1
                                // and b=x.
                                if (!string.IsNullOrEmpty(strCurrentElement))
                                    if (xml.Depth == 2)
                                    {
                                        strCurrentValue = xml.Value;

                                        if (funcClean != null)
                                            strCurrentValue = funcClean(strCurrentValue);

                                        // Goes through the indexer, so a repeated name overwrites
                                        // the earlier value and a cleaned value that is empty
                                        // removes the key.
                                        bag[strCurrentElement] = strCurrentValue;
                                    }
                                break;

                            case XmlNodeType.EndElement:
                                if (xml.Depth == 0)
                                    bMoreToRead = false;
                                // Cleared on every closing tag, so text that follows a closed
                                // child is not attached to it.
                                strCurrentElement = null;
                                break;
                        }
                    }
                }
            }

            return bag;
        }


    }

}
