using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Model
{
	/// <summary>
	/// Collection object that stores a list of links (URL page address)
	/// </summary>
	public class LinkCollection : IEnumerable<Link>
	{
		/// <summary>
		/// Dictionary store that contains all Link objects
		/// </summary>
		private readonly Dictionary<string, Link> _dictLinks = new Dictionary<string, Link>(System.StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Constructor
		/// </summary>
		public LinkCollection()
		{
		}

		/// <summary>
		/// GETTER: Number of links contained in the collection
		/// </summary>
		public int Count => _dictLinks.Count;

		/// <summary>
		/// GETTER: Provides indexed access into the Link collection an adds URL requests if none are found.
		/// </summary>
		/// <param name="strURL">URL of the link</param>
		/// <returns><see cref="Link"/> class stored in the collection</returns>
		public Link this[string strURL]
		{ 
			// Reading an unknown URL through the indexer adds a new link, so lookups grow the
			// collection.
			get { return Add(strURL); }
		}

		/// <summary>
		/// Returns all Link objects in <see cref="LinkCollection"/> by enumerating the Dictionary
		/// container.
		/// </summary>
		/// <returns><see cref="Link"/> Enumerator</returns>
		public IEnumerator<Link> GetEnumerator()
		{
			return this._dictLinks.Values.GetEnumerator();
		}

		/// <summary>
		/// Returns all Link objects in <see cref="LinkCollection"/> by enumerating the Dictionary
		/// container.
		/// </summary>
		/// <returns><see cref="Link"/> Enumerator</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this._dictLinks.Values.GetEnumerator();
		}

		/// <summary>
		/// Add link to the collection of links.
		/// </summary>
		/// <param name="strPageURL">URL of collection</param>
		/// <returns><see cref="Link"/> class stored in the collection</returns>
		public Link Add(string strPageURL)
		{
			// An existing link is returned unchanged; its full URL and content type are not
			// updated.
			if (!_dictLinks.TryGetValue(strPageURL, out Link link))
			{
				link = new Link(strPageURL);
				_dictLinks.Add(strPageURL, link);
			}
			return link;
		}

		/// <summary>
		/// Add link to the collection of links.
		/// </summary>
		/// <param name="strPageURL">URL of collection</param>
		/// <param name="strFullURL">Full URL of collection (relative links will be full paths)</param>
		/// <returns><see cref="Link"/> class stored in the collection</returns>
		public Link Add(string strPageURL, string strFullURL)
		{
			if (!_dictLinks.TryGetValue(strPageURL, out Link link))
			{
				link = new Link(strPageURL, strFullURL);
				_dictLinks.Add(strPageURL, link);
			}
			return link;
		}

		/// <summary>
		/// Add link to the collection of links.
		/// </summary>
		/// <param name="strPageURL">URL of collection</param>
		/// <param name="strFullURL">Full URL of collection (relative links will be full paths)</param>
		/// <param name="mimeType">MIME type of the URL which may be populated if a HEAD request has been submitted</param>
		/// <returns><see cref="Link"/> class stored in the collection</returns>
		public Link Add(string strPageURL, string strFullURL, MIMEType mimeType)
		{
			// The MIME type is only applied when the link is new.
			if (!_dictLinks.TryGetValue(strPageURL, out Link link))
			{
				link = new Link(strPageURL, strFullURL, mimeType);
				_dictLinks.Add(strPageURL, link);
			}
			return link;
		}

		/// <summary>
		/// Copies all <see cref="Link"/> objects from the referenced <see cref="LinkCollection"/>
		/// </summary>
		/// <param name="linkCollection">Source <see cref="LinkCollection"/> to copy from</param>
		public void AddAll(LinkCollection linkCollection)
		{
			AddAll(linkCollection, null);
		}

		/// <summary>
		/// Copies all <see cref="Link"/> objects from the referenced <see cref="LinkCollection"/>
		/// </summary>
		/// <param name="linkCollection">Source <see cref="LinkCollection"/> to copy from</param>
		/// <param name="funcValidate">Function that validates which links should be accepted</param>
		public void AddAll(LinkCollection linkCollection, System.Func<string, bool> funcValidate)
		{
			Link link;
			bool bIsValid;
			foreach (KeyValuePair<string, Link> kvp in linkCollection._dictLinks)
			{
				// Links already present keep their own URLs and content type and only gain the
				// source's names.
				if (!this._dictLinks.TryGetValue(kvp.Key, out link))
				{
					bIsValid = true;
					if (funcValidate != null)
					{
						// The validator is only consulted for new keys; links already held are
						// merged without being checked.
						bIsValid = funcValidate(kvp.Key);
					}

					if (bIsValid)
					{
						// Stores a copy so later changes to the source collection's links do not
						// reach this one.
						this._dictLinks.Add(kvp.Key, new Link(kvp.Value));
					}
				}
				else
				{
					link.AddNames(kvp.Value.Names);
				}
			}
		}

		/// <summary>
		/// Converts the dictionary collection into a sorted list of links.
		/// </summary>
		/// <returns>List of <see cref="Link"/> objects</returns>
		public List<Link> ToList()
		{
			List<Link> listLinks =
				(from dictLink in this._dictLinks select dictLink.Value).ToList();

			// Links without names all sort under the shared empty-name text, and their order among
			// themselves is not defined because List.Sort is not stable.
			listLinks.Sort((left, right) => string.Compare(left.Name, right.Name, System.StringComparison.OrdinalIgnoreCase));
			return listLinks;
		}

		/// <summary>
		/// Clear the collection of links
		/// </summary>
		public void Clear()
		{
			_dictLinks.Clear();
		}
	}
}
