/*
 * Holds Link objects keyed by page URL, ignoring case, and creates each one on first request. The
 * indexer and both Add overloads return the existing entry when the key is present. A later Add
 * with a different full URL therefore keeps the first one. ToList returns the links sorted by
 * display name.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction.Resource
{
    public class LinkCollection : IEnumerable<Link>
    {
        private readonly Dictionary<string, Link> _dictLinks = new Dictionary<string, Link>( StringComparer.OrdinalIgnoreCase );

        public int Count { get { return _dictLinks.Count; } }

        /// <summary>
        /// Reading an unknown URL adds a new Link instead of returning nothing.
        /// </summary>
        public Link this[string strURL] { get { return Add( strURL ); } }

        /// <summary>
        /// Enumeration follows the dictionary's order; use ToList for name order.
        /// </summary>
        public IEnumerator<Link> GetEnumerator()
        {
            return _dictLinks.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dictLinks.Values.GetEnumerator();
        }

        public Link Add( string strPageURL )
        {
            Link linkItem;
            if (!_dictLinks.TryGetValue( strPageURL, out linkItem ))
            {
                linkItem = new Link( strPageURL );
                _dictLinks.Add( strPageURL, linkItem );
            }
            return linkItem;
        }

        public Link Add( string strPageURL, string strFullURL )
        {
            Link linkItem;
            if (!_dictLinks.TryGetValue( strPageURL, out linkItem ))
            {
                linkItem = new Link( strPageURL, strFullURL );
                _dictLinks.Add( strPageURL, linkItem );
            }
            return linkItem;
        }


        public List<Link> ToList()
        {
            List<Link> lstLinks = _dictLinks.Select( dictLink => dictLink.Value ).ToList();
            // Links without names sort under the EmptyName placeholder.
            lstLinks.Sort( ( left, right ) => string.Compare( left.Name, right.Name, StringComparison.OrdinalIgnoreCase ) );

            return lstLinks;
        }
            
        public void Clear() {

            _dictLinks.Clear();
        }
    }
}
