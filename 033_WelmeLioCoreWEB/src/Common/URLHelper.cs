/*
 * Classifies link strings by prefix, wraps System.Uri for file detection and percent-encoding, and
 * resolves resource URLs against a host page URL with the Url type. Special links are fragments,
 * mailto, javascript and tel; internal links use "app:". MakeFullURL returns special or internal
 * links untouched, returns an absolute resource URL as is, otherwise combines a relative one with
 * an absolute host URL, and falls back to an empty string. All helpers are static, and the prefix
 * arrays are fixed at type load.
 */
using System;
using System.IO;
using System.Linq;

using WelmeLio.Core.WEB.Location;

namespace WelmeLio.Core.WEB.Common
{
    public static class URLHelper
    {
        /// <summary>
        /// Prefixes marking internal links, matched case-insensitively against the start of the
        /// URL.
        /// </summary>
        private static readonly String[] _astrInsternalList = new String[]
        {
            "app:"
        };

        /// <summary>
        /// Prefixes marking special links. "#" catches same-page fragments such as "#top".
        /// </summary>
        private static readonly String[] _astrSpecialList = new String[]
        {
            "#",
            "mailto:",
            "javascript:",
            "tel:"
        };

        private static readonly char[] _acTrim = new char[] 
        { 
            Path.DirectorySeparatorChar, 
            Path.AltDirectorySeparatorChar
        };


        public static char[] DirTrimChars
        {
            get { return _acTrim; }
        }

        /// <summary>
        /// false if strURL is special link; otherwise true
        /// </summary>
        public static Boolean FilterSpecialLink(String strURL)
        {
            // Compare checks only the first s.Length characters, so "MAILTO:a@b" matches "mailto:"
            // and the method returns false. A string shorter than every prefix never matches.
            return _astrSpecialList.All(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) != 0);
        }

        /// <summary>
        /// true if strURL is special link; otherwise false
        /// </summary>
        public static Boolean IsSpecialLink(String strURL)
        {
            if (_astrSpecialList.Any(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// true if strURL is internal or hidden link; otherwise false
        /// </summary>
        public static Boolean IsInternalLink(String strURL)
        {
            if (_astrInsternalList.Any(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return true;
            }

            return false;
        }

        public static Boolean IsSpecialOrInternalLink(String strURL)
        {
            if (_astrSpecialList.Any(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) == 0) ||
                _astrInsternalList.Any(s => String.Compare(strURL, 0, s, 0, s.Length, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return true;
            }

            return false;
        }

        public static String GetPath(String strHostPageURL)
        {
            if (String.IsNullOrEmpty(strHostPageURL))
            {
                return String.Empty;
            }

            // For a Windows path such as "C:\site\index.html", this gives "C:\site", taken from
            // the raw string rather than a parsed URL.
            if (URLHelper.IsFile(strHostPageURL))
            {
                return Path.GetDirectoryName(strHostPageURL);
            }

            var url = new Url(strHostPageURL);

            //
            //  had to do this because schemaandpath strips off non-protocol slashes
            //
            return url.SchemaAndPath();
        }

        public static Boolean IsFile(String strURL)
        {
            Uri uri;

            // Relative strings fail TryCreate, so only absolute URIs with a file scheme return
            // true.
            return Uri.TryCreate(strURL, UriKind.Absolute, out uri) && uri.IsFile;
        }

        public static string CleanFileName(string strURL)
        {
            Uri uri;

            if (Uri.TryCreate(strURL, UriKind.Absolute, out uri))
            {
                return Uri.UnescapeDataString(uri.AbsolutePath);
            }

            return strURL;
        }

        public static String UrlEncode(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }

            // Reserved characters are percent-encoded, so "a b&c" becomes "a%20b%26c".
            return Uri.EscapeDataString(text);
        }

        public static String UrlDecode(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }

            // Plus signs become spaces before unescaping, so "a+b%2B" decodes to "a b+". Swapping
            // the two steps would turn an encoded plus into a space.
            text = text.Replace("+", " ");
            return Uri.UnescapeDataString(text);
        }

        public static String UrlDecodeMulti(String url)
        {
            var output = url;

            // Unescaping repeats until a pass changes nothing. For example, "%2520" becomes "%20",
            // then " ", and the third pass stops.
            while (true)
            {
                var tmp = Uri.UnescapeDataString(output);

                if (tmp == output)
                {
                    break;
                }

                output = tmp;
            }

            return output;
        }

        public static Boolean IsValidURL(String strURL)
        {
            if (String.IsNullOrEmpty(strURL))
            {
                return false;
            }

            var url = new Url(strURL, "http");

            if (url.IsAbsolute(false))
            {
                return true;
            }

            return false;
        }

        public static String CleanURL(String strURL)
        {
            if (String.IsNullOrEmpty(strURL))
            {
                // Returns null for empty input, unlike UrlEncode and UrlDecode, which return an
                // empty string.
                return null;
            }

            var url = new Url(strURL, "http");

            if (url.IsAbsolute(false))
            {
                return url.ToString();
            }

            return null;
        }

        public static Url ParseURL(String strURL)
        {
            if (String.IsNullOrEmpty(strURL))
            {
                return null;
            }

            var url = new Url(strURL);

            if (url.IsAbsolute(false))
            {
                return url;
            }

            return null;
        }

        public static String MakeFullURL(String strHostPageURL, String strResourceURL)
        {
            // Special and internal links are returned before parsing, so "mailto:x" is never
            // combined with the host.
            if (URLHelper.IsSpecialOrInternalLink(strResourceURL))
            {
                return strResourceURL;
            }

            Url urlR = new Url(strResourceURL, "http");
            if (urlR.IsAbsolute(false))
            {
                return urlR.ToString();
            }

            Url urlH = new Url(strHostPageURL);

            if (urlH.IsAbsolute(false))
            {
                // Reached only for a relative resource. It is resolved against the host page URL.
                return Url.Combine(urlH, urlR, false).ToString();
            }

            // An empty string signals that neither URL was absolute.
            return String.Empty;
        }

        public static String MakeFullResourceURL(String strHostPageURL, String strResourceURL, Boolean useHostSchemaIfOpen)
        {
            Url urlR = new Url(strResourceURL, "http");
            // The flag is passed to both IsAbsolute and Combine. This method skips the special and
            // internal link check that MakeFullURL performs.
            if (urlR.IsAbsolute(useHostSchemaIfOpen))
            {
                return urlR.ToString();
            }

            Url urlH = new Url(strHostPageURL);

            if (urlH.IsAbsolute(false))
            {
                return Url.Combine(urlH, urlR, useHostSchemaIfOpen).ToString();
            }

            return String.Empty;
        }
    }
}
