using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Model
{
	/// <summary>
	/// This class represents a link that has been extracted from an HTML body.
	/// </summary>
	public class Link
	{
		/// <summary>
		/// String used to represent an empty name
		/// </summary>
		private static string s_strEmptyName = "<No Name>";
		private readonly string _strPageURL;
		private readonly string _strFullURL;
		/// <summary>
		/// Kept null until a name is added, so Names can return null while Name and HaveNames treat
		/// it as empty.
		/// </summary>
		private List<string> _lstNames = null;
		private readonly MIMEType _contentType;

		public Link(string strPageUrl)
		{
			_strPageURL = strPageUrl;
			_contentType = MIMEType.Empty;
		}

		public Link(string strPageUrl, MIMEType contentType)
		{
			_strPageURL = strPageUrl;
			_contentType = contentType;
		}

		public Link(string strPageUrl, string strFullURL)
		{
			_strPageURL = strPageUrl;
			_strFullURL = strFullURL;
			_contentType = MIMEType.Empty;
		}

		public Link(string strPageUrl, string strFullURL, MIMEType contentType)
		{
			_strPageURL = strPageUrl;
			_strFullURL = strFullURL;
			_contentType = contentType;
		}

		public Link(Link linkCopy)
		{
			_strPageURL = linkCopy._strPageURL;
			_strFullURL = linkCopy._strFullURL;
			// Copies the name list so names added to the copy do not change the source link.
			_lstNames = linkCopy._lstNames == null ? null : new List<string>(linkCopy._lstNames);
			_contentType = linkCopy._contentType;
		}

		/// <summary>
		/// GETTER: URL
		/// </summary>
		public string PageURL => _strPageURL;

		/// <summary>
		/// GETTER: Full URL - typically this field will be empty if the relative URL or base page url is the same (no relative component). In
		/// this case, the <see cref="PageURL"/> property could tell us that the link came from a specific URL (targeted at a given site).
		/// </summary>
		public string FullURL
		{
			get
			{
				// Falls back to the page URL when no separate full URL was given, so this is never
				// null unless the page URL is.
				if (string.IsNullOrEmpty(_strFullURL))
					return _strPageURL;

				return _strFullURL;
			}
		}

		/// <summary>
		/// GETTER: Returns the first name within the list of names associated with the link
		/// </summary>
		public string Name
		{
			get
			{
				if (_lstNames != null && _lstNames.Count > 0)
					return _lstNames[0];

				return s_strEmptyName;
			}
		}

		/// <summary>
		/// GETTER: Returns the entire list of names associated with the link.
		/// </summary>
		public List<string> Names => _lstNames;

		/// <summary>
		/// GETTER: MIME type of the URL - represents the type of content the link is pointing to (if 'HEAD' has been called, otherwise this will be
		/// 'EMPTY'
		/// </summary>
		public MIMEType ContentType => _contentType;

		/// <summary>
		/// GETTER: Returns true if ANY name is associated with the URL
		/// </summary>
		public bool HaveNames
		{
			get
			{
				if (_lstNames == null)
					return false;

				return _lstNames.Count > 0;
			}
		}

		/// <summary>
		/// GETTER/SETTER: String used to represent an empty name
		/// </summary>
		public static string EmptyName
		{
			get => s_strEmptyName;
			// Static, so changing it affects the Name of every link that has no names.
			set => s_strEmptyName = value;
		}

		public void AddName(string strName)
		{
			if (string.IsNullOrEmpty(strName))
				return;

			// Is duplicate of the FullURL or PageURL, don't add
			if (string.Compare(strName, _strPageURL, System.StringComparison.OrdinalIgnoreCase) == 0)
				return;

			if (string.Compare(strName, _strFullURL, System.StringComparison.OrdinalIgnoreCase) == 0)
				return;

			CheckNames();

			// The list stays sorted with case-insensitive ordinal order, so a name differing only
			// in case from an existing one is not added.
			int index = _lstNames.BinarySearch(strName, System.StringComparer.OrdinalIgnoreCase);
			if (index < 0)
			{
				// The complement of a negative result is the insertion point that keeps the list
				// sorted.
				index = ~index;
				_lstNames.Insert(index, strName);
			}
		}

		public void AddNames(IEnumerable<string> enumNames)
		{
			// Runs before the null check, so even a null argument leaves Names as an empty list
			// instead of null.
			CheckNames();

			if (enumNames == null)
				return;

			int index;

			foreach (string strName in enumNames)
			{
				// Unlike AddName, names matching the page or full URL are not filtered out here.
				if (string.IsNullOrEmpty(strName))
					continue;

				index = _lstNames.BinarySearch(strName, System.StringComparer.OrdinalIgnoreCase);
				if (index < 0)
				{
					index = ~index;
					_lstNames.Insert(index, strName);
				}
			}
		}

		private void CheckNames()
		{
			if (_lstNames != null)
				return;

			_lstNames = new List<string>();
		}
	}
}
