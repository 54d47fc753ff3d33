using System;
using System.IO;
using System.Linq;
using WelmeLio.Core.WEB.Location;

namespace WelmeLio.Core.WEB.Markup.HTML.Common
{
    /// <summary>
    /// Link classification and URL utilities; the prefix checks below are case-insensitive and
    /// compare only the length of each prefix.
    /// </summary>
    public class URLHelper
    {
        private string[] _astrInsternalList = { "app:" };
        private string[] _astrSpecialList = { "#", "mailto:", "javascript:", "tel:" };
        char[] _acTrim = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        public URLHelper()
        {
        }

        public char[] DirTrimChars
        {
            get { return _acTrim; }
        }

        /// <summary>
        /// Returns true when the link starts with none of the special prefixes; "app:" is not among
        /// them.
        /// </summary>
        public bool FilterLink(string strURL)
        {
            // An empty or null link matches no prefix and passes the filter.
            return _astrSpecialList.All(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) != 0);
        }

        /// <summary>
        /// Special links include the internal "app:" prefix as well as "#", "mailto:",
        /// "javascript:" and "tel:".
        /// </summary>
        public bool IsSpecialLink(string strURL)
        {
            if (_astrSpecialList.Any(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) == 0) ||
                _astrInsternalList.Any(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return true;
            }
            return false;
        }

        public bool IsInternalLink(string strURL)
        {
            if (_astrInsternalList.Any(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Obtain the path from a given URL.
        /// </summary>
        /// <param name="strHostPageURL">URL to parse.</param>
        /// <returns>Path from URL</returns>
        public static string GetPath(string strHostPageURL)
        {
            if (String.IsNullOrEmpty(strHostPageURL))
            {
                return String.Empty;
            }

            Uri uri = null;

            if (IsFile(strHostPageURL))
            {
                return System.IO.Path.GetDirectoryName(strHostPageURL);
            }

            if (Uri.TryCreate(strHostPageURL, UriKind.RelativeOrAbsolute, out uri) && uri.IsAbsoluteUri)
            {
                // For web URLs, keeps scheme, authority and path and drops the query and fragment.
                return uri.GetLeftPart(UriPartial.Path);
            }
            // Strings that are not URIs at all are returned unchanged.
            return strHostPageURL;
        }

        /// <summary>
        /// Is a valid file URI?
        /// </summary>
        /// <param name="strURL">URI</param>
        /// <returns>True if a file URI.</returns>
        public static bool IsFile(string strURL)
        {
            Uri uri = null;

            return Uri.TryCreate(strURL, UriKind.Absolute, out uri) && uri.IsFile;
        }

        /// <summary>
        /// Filename from URL.
        /// </summary>
        /// <param name="strURL">URL</param>
        /// <returns>Filename</returns>
        public static string CleanFileName(string strURL)
        {
            Uri uri = null;

            if (Uri.TryCreate(strURL, UriKind.Absolute, out uri))
            {
                return Uri.UnescapeDataString(uri.AbsolutePath);
            }
            return strURL;
        }

        /// <summary>
        /// Encode an URL.
        /// </summary>
        /// <param name="text">URL</param>
        /// <returns>Returns an encoded URL.</returns>
        public static string UrlEncode(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }

            return Uri.EscapeDataString(text);

        }

        /// <summary>
        /// Decodes an URL.
        /// </summary>
        /// <param name="text">URL</param>
        /// <returns>Return the decoded URL</returns>
        public static string UrlDecode(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }

            // "+" is turned into a space first, because UnescapeDataString leaves "+" unchanged.
            text = text.Replace("+", " ");

            return Uri.UnescapeDataString(text);
        }

        /// <summary>
        /// Decode URL until unescapeDataString makes no further alterations.
        /// </summary>
        /// <param name="url">URL to de-scape</param>
        public static string UrlDecodeMulti(string url)
        {
            string strReturn;
            // Repeats until stable, so "%2541" becomes "%41" and then "A"; literal "%" sequences
            // in the text get decoded too.
            while ((strReturn = Uri.UnescapeDataString(url)) != url) { url = strReturn; }
            return strReturn;
        }

        /// <summary>
        /// Is the given string a valid URL?
        /// </summary>
        /// <param name="strURL">URL to test</param>
        /// <returns>True if a valid URL.</returns>
        public static bool IsValidURL(string strURL)
        {
            Url url = new Url(strURL);
            return url.IsAbsolute();

        }

        /// <summary>
        /// Parses a URL into its components
        /// </summary>
        /// <param name="strURL">URL to parse</param>
        /// <returns>Null of a invalid URL</returns>
        public static Url ParseURL(string strURL)
        {
            if (String.IsNullOrEmpty(strURL))
            {
                return null;
            }
            Url u = new Url(strURL);

            if (u.IsAbsolute())
            {
                return u;
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string when neither the resource URL nor the host page URL is absolute.
        /// </summary>
        public string MakeFullURL(string strHostPageURL, string strResourceURL)
        {
            // Special and internal links are returned as given, without being resolved.
            if (IsSpecialLink(strResourceURL))
            {
                return strResourceURL;
            }

            Url urlResource = new Url(strResourceURL);
            if (urlResource.IsAbsolute())
            {
                return urlResource.ToString();
            }

            Url urlHostPage = new Url(strHostPageURL);
            if (urlHostPage.IsAbsolute())
            {
                return Url.Combine(urlHostPage, urlResource).ToString();
            }
            return String.Empty;
        }
    }
}
