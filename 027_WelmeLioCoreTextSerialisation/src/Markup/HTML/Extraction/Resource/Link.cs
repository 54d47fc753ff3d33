/*
 * Represents a link by the URL it was found under, an optional resolved URL and a set of display
 * names. Names are kept sorted and unique, ignoring case, so Name returns the alphabetically first
 * one, or the shared EmptyName placeholder when none was added. Names stays null until a non-empty
 * name is added.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction.Resource
{
    public class Link
    {
        private static string s_strEmptyName = "<No Name>";

        private readonly string _strPageURL;
        private readonly string _strFullURL;

        private List<String> _lstNames;


        public Link(string strPageUrl)
        {
            _strPageURL = strPageUrl;
        }

        public Link(string strPageUrl, string strFullURL)
        {
            _strPageURL = strPageUrl;
            _strFullURL = strFullURL;
        }

        public string PageURL { get { return _strPageURL; } }
        /// <summary>
        /// Falls back to the page URL when the link was built without a full URL, or with null.
        /// </summary>
        public string FullURL { get { return _strFullURL ?? _strPageURL; } }
        public string Name { get { return _lstNames != null ? _lstNames[0] : s_strEmptyName; } }

        public List<string> Names{ get { return _lstNames; } }

        public static string EmptyName { get { return s_strEmptyName; } set { s_strEmptyName = value; } }

        public void AddName(string strName)
        {
            if (String.IsNullOrEmpty( strName ))
                return;

            CheckNames();

            // BinarySearch returns the complement of the insertion point when the name is absent.
            // Inserting "b" into ["A","C"] gives ~1, so it goes at index 1; adding "a" finds index
            // 0 and is skipped.
            int iIndex = _lstNames.BinarySearch( strName, StringComparer.OrdinalIgnoreCase );
            if (iIndex < 0)
            {
                iIndex = ~iIndex;
                _lstNames.Insert( iIndex, strName );
            }
        }

        private void CheckNames()
        {
            if (_lstNames != null)
                return;

            _lstNames = new List<String>();
        }
    }
}
