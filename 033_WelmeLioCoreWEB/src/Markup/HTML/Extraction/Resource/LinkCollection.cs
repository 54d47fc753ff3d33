/*
 * Holds a page's links keyed by page URL, compared case-insensitively, so each URL maps to at most
 * one Link. Each Add overload and the indexer return the existing link for a known URL. They
 * create a link only for a new URL and never update an existing link's full URL or content type.
 * AddAll merges another collection by copying in unknown URLs, optionally filtered, and adding
 * names and a missing tag to known ones. ToList gives a snapshot sorted by name, since dictionary
 * order is not defined.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
    public class LinkCollection : IEnumerable<Link>
    {
        #region Local Vars
        private readonly Dictionary<string, Link> _dictLinks = new Dictionary<string, Link>(StringComparer.OrdinalIgnoreCase);
        #endregion
        #region Constructors
        public LinkCollection() {  }
        #endregion
        #region Properties
        public int Count { get { return _dictLinks.Count; } }

        /// <summary>
        /// Reading through the indexer adds the URL when it is missing, so a lookup never returns
        /// null but can grow the collection.
        /// </summary>
        public Link this[string strURL] { get { return Add(strURL); } }
        #endregion
        #region Methods
        #region IEnumerable<Link> Interface
        public IEnumerator<Link> GetEnumerator() { return _dictLinks.Values.GetEnumerator(); }
        #endregion
        #region IEnumerable Interface
        IEnumerator IEnumerable.GetEnumerator() { return _dictLinks.Values.GetEnumerator(); }
        #endregion
        public Link      Add(string strPageURL)
        {
            Link linkAdd;
            // A null URL makes the dictionary throw ArgumentNullException.
            if (_dictLinks.TryGetValue(strPageURL, out linkAdd))
            {
                return linkAdd;
            }

            linkAdd = new Link(strPageURL);
            _dictLinks.Add(strPageURL, linkAdd);

            return linkAdd;
        }

        public Link      Add(string strPageURL, string strFullURL)
        {
            Link linkAdd;
            if (_dictLinks.TryGetValue(strPageURL, out linkAdd))
            {
                return linkAdd;
            }

            linkAdd = new Link(strPageURL, strFullURL);
            _dictLinks.Add(strPageURL, linkAdd);

            return linkAdd;
        }

        public Link      Add(string strPageURL, string strFullURL, MIMEType mimeType)
        {
            Link linkAdd;
            if (_dictLinks.TryGetValue(strPageURL, out linkAdd))
            {
                return linkAdd;
            }

            linkAdd = new Link(strPageURL, strFullURL, mimeType);
            _dictLinks.Add(strPageURL, linkAdd);

            return linkAdd;
        }

        public void      AddAll(LinkCollection linkCollection)
        {
            AddAll(linkCollection, null);
        }

        public void      AddAll(LinkCollection linkCollection, Func<string, bool> funcValidate)
        {
            Link linkThis;

            // When no validator is given, this stays true, so every new URL is added.
            Boolean bAdd = true;
            foreach (KeyValuePair<string, Link> kvpThat in linkCollection._dictLinks)
            {
                if (!_dictLinks.TryGetValue(kvpThat.Key, out linkThis))
                {
                    if (funcValidate != null)
                    {
                        bAdd = funcValidate(kvpThat.Key);
                    }
                    if (bAdd)
                    {
                        // Added as a copy, so later name changes in either collection stay
                        // separate.
                        _dictLinks.Add(kvpThat.Key, new Link(kvpThat.Value));
                    }
                }
                else
                {
                    // Merged through AddNames, so the sorted, case-insensitively unique order
                    // holds; a null Names list on the other link adds nothing.
                    linkThis.AddNames(kvpThat.Value.Names);
                    // The existing tag wins, and the other link's tag is taken only when this one
                    // has none.
                    linkThis.Tag = linkThis.Tag ?? kvpThat.Value.Tag;
                }
            }
        }

        public List<Link> ToList()
        {
            List<Link> lstLinks = _dictLinks.Select(dictLink => dictLink.Value).ToList();

            // Links without names sort as EmptyName; List.Sort is unstable, so links with equal
            // names have no fixed order.
            lstLinks.Sort((left, right) => String.Compare(left.Name, right.Name, StringComparison.OrdinalIgnoreCase));

            return lstLinks;
        }

        public void      Clear()
        {
            _dictLinks.Clear();
        }
        #endregion
    }
}
