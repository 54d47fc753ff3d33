/*
 * Normalises and resolves link strings found in HTML. CleanURL percent-decodes repeatedly, trims
 * quotes, spaces and trailing slashes, and lowercases. MakeFullURL resolves a link against the
 * page it appeared on. It returns an absolute URL with no fragment or trailing directory
 * separators, or an empty string for ignored schemes and input it cannot parse. The static helpers
 * wrap System.Uri for encoding, decoding, file checks and lenient parsing that also accepts
 * scheme-relative and www-prefixed addresses.
 */
using System;
using System.Linq;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{
    public class URLHelper
    {
        /// <summary>
        /// Scheme prefixes matched case-insensitively at the start of a link; MakeFullURL returns
        /// an empty string for any of them.
        /// </summary>
        private readonly string[] _astrIgnoreList = new[] { "mailto:", "javascript:", "tel:" };
        /// <summary>
        /// Platform path separators, trimmed from the end of resolved URLs through DirTrimChars.
        /// </summary>
        private readonly char[] _acTrim = new[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
        private readonly char[] _acTrimBoth = new[] { ' ', '"' };
        private readonly char[] _acTrimEnd = new[] { '\'', '/', '\\' };

        public char[] DirTrimChars { get { return _acTrim; } }

        public string CleanURL( string strOrigional )
        {
            if (String.IsNullOrEmpty( strOrigional ))
                return String.Empty;

            // can have multiple encodings
            String strTrimmed = UrlDecodeMulti( strOrigional );

            // Example: "\"Page%2520One/\"" decodes twice to "\"Page One/\"", loses its quotes to
            // become "Page One/", loses the trailing slash, and is returned as "page one".
            strTrimmed = strTrimmed.Trim( _acTrimBoth );
            strTrimmed = strTrimmed.TrimEnd( _acTrimEnd );

            return strTrimmed.ToLower();
        }

        public string MakeFullURL(String strHostPageURL, string strURL)
        {
            Uri uriItemURL = null;
            bool bParsed = false;

            // The length-limited Compare checks only the prefix and ignores case, so "MailTo:x" is
            // matched.
            if (_astrIgnoreList.Any( s => String.Compare( strURL, 0, s, 0, s.Length, true ) == 0 ))
                return String.Empty;

            if (!String.IsNullOrEmpty( strHostPageURL ))
            {
                // A scheme-relative link gets only the host's scheme prepended and is returned at
                // once, skipping the fragment and separator handling below.
                if (strURL.StartsWith( "//" ))
                {
                    Uri hostUri = new Uri( strHostPageURL );
                    return hostUri.Scheme + ":" + strURL;
                }
                // A query-only link replaces the host page's query, e.g. a host path ending in
                // list?page=1 with "?page=2" gives list?page=2.
                if (strURL.StartsWith( "?" ))
                {
                    Uri hostUri = new Uri( strHostPageURL );
                    // Strips the host's existing query, if any, before appending the new one.
                    bParsed = Uri.TryCreate( strHostPageURL.Remove( strHostPageURL.Length - hostUri.Query.Length ) +  strURL, UriKind.Absolute, out uriItemURL );
                }
                else
                {
                    // Otherwise the link is resolved relative to the host page through Uri's
                    // base-plus-relative form.
                    bParsed = Uri.TryCreate( new Uri( strHostPageURL ), strURL, out uriItemURL );
                }
            }

            // Fallback when there is no host page or resolution failed: the link itself must be
            // absolute.
            if (!bParsed)
                bParsed = Uri.TryCreate( strURL, UriKind.Absolute, out uriItemURL );

            if (bParsed)
            {
                string strFullURL = uriItemURL.AbsoluteUri;
                if (!String.IsNullOrEmpty( uriItemURL.Fragment ))
                {
                    // Fragment includes the '#', so removing its length from the end drops the
                    // whole fragment.
                    strFullURL = strFullURL.Remove( strFullURL.Length - uriItemURL.Fragment.Length );
                }

                // Trailing separators are trimmed, so ".../dir/" and ".../dir" give the same
                // result.
                return strFullURL.TrimEnd( DirTrimChars );
            }

            return String.Empty;
        }

        public static bool IsFile( String strURL )
        {
            Uri uriItemURL = null;

            // Relative paths give false, because the input must parse as absolute.
            return Uri.TryCreate( strURL, UriKind.Absolute, out uriItemURL ) && uriItemURL.IsFile;
        }

        public static String CleanFileName( String strURL )
        {
            Uri uriItemURL = null;

            // For an absolute URL only the path is kept, dropping scheme, host and query; any
            // other input is returned unchanged.
            if (Uri.TryCreate( strURL, UriKind.Absolute, out uriItemURL ))
                return uriItemURL.AbsolutePath;

            return strURL;
        }

        public static String UrlEncode(String text)
        {
            if (String.IsNullOrEmpty( text )) return String.Empty;
            return Uri.EscapeDataString( text );
        }

        public static String UrlDecode(String text)
        {
            if (String.IsNullOrEmpty( text )) return String.Empty;
            
            // '+' becomes a space before unescaping, so a literal "%2B" still decodes to '+'.
            text = text.Replace( "+", " " );
            return Uri.UnescapeDataString( text );
        }

        public static String UrlDecodeMulti(String url)
        {
            // Unescapes until a pass changes nothing, e.g. "%2541" becomes "%41", then "A", then
            // stays "A".
            while (true)
            {
                String strDecoded = Uri.UnescapeDataString( url );

                if (strDecoded == url)
                    return strDecoded;

                url = strDecoded;
            }
        }

        public static bool IsValidURL(string strURL)
        {
            Uri resultURI = ParseURL( strURL );
            return resultURI != null;
        }

        public static Uri ParseURL(string strURL)
        {
            if (String.IsNullOrEmpty( strURL ))
                return null;

            Uri resultURI;
            // First attempt: the input is accepted when it is already absolute and has a scheme.
            if (Uri.TryCreate( strURL, UriKind.RelativeOrAbsolute, out resultURI ) && resultURI.IsAbsoluteUri && !String.IsNullOrEmpty( resultURI.Scheme ) )
                return resultURI;

            if (strURL.StartsWith( "//" ))
                strURL = "http:" + strURL;
            else if(strURL.StartsWith( "www" ))
                strURL = "http://" + strURL;

            if (Uri.TryCreate( strURL, UriKind.RelativeOrAbsolute, out resultURI ) && resultURI.IsAbsoluteUri)
                return resultURI;

            return null;
        }

    }
}
