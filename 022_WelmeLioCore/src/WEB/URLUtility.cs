using System;
using System.Collections.Generic;
using System.Linq;

using System.Text.RegularExpressions;

namespace WelmeLio.Core.WEB
{
    /// <summary>
    /// Class for Having various URL helpers.
    /// </summary>
    public static class URLUtility
    {
        /// <summary>
        /// Parse a potential URL in a string to make sure it is a valid URL.
        /// </summary>
        /// <remarks>
        /// This uses the more generic process so not extremely precise.  If we did want that, see the options below.
        /// 
        /// "^(https?|ftp)://[^\\s/$.?#].[^\\s]*$ This is a regex, take other options from here http://regex101.com/cheatsheet#regexvalidation
        /// (?i)@(http|ftp|https)://([\w\-]+\.)+[\w\-]+(/[\w\-./?%&=]*)?
        /// </remarks>
        /// <param name="strURL">String to test to see if it could contain a URL.</param>
        /// <returns>A URI object if a URL is found or a null if not.</returns>
        public static Uri ParseURL(string strURL)
        {
            Uri retUri = null;

            // Collapses every run of whitespace to one space and trims spaces, quotes and slashes,
            // so "  'example.com/' " becomes "example.com" before parsing. A null input is not
            // guarded and throws here, outside the try blocks.
            strURL = CleanString(strURL);

            // Create a new URI class if we can based upon what we've been provided
            try
            {
                // A bare host such as "example.com" has no scheme, so this constructor throws and
                // the fallback below is used.
                retUri = new Uri(strURL);
            }
            catch (Exception) { retUri = null; }

            // Try Doing the same, add an http:// to begining of url string if not found.
            if (retUri == null)
            {
                try
                {
                    // Only reached when the first parse failed; the string is retried as an http
                    // URL. If this also fails the method returns null.
                    retUri = new Uri("http://" + strURL);
                }
                catch (Exception) { retUri = null; }
            }

            return retUri;
        }

        /// <summary>
        /// Removes some cruft off the beginning and end of a string.
        /// </summary>
        /// <param name="strOrigioanl">String to clean/trim.</param>
        /// <returns>Cleaned string without extra cruft.</returns>
        public static string CleanString(string strOrigioanl)
        {
            string strTemp;

            // Consolidate white space
            Regex rxFixWhiteSpace = new Regex(@"\s+", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            // The pattern has no letters, so IgnoreCase has no effect. A new Regex is built on
            // every call.
            strTemp = rxFixWhiteSpace.Replace(strOrigioanl, " ");

            // Trim out extra strings.
            char[] arToTrim = new char[] { ' ', '\"', '\'', '/' };

            // Trimming happens after whitespace is collapsed, so a space next to a quote or slash
            // is also removed from the ends.
            return strTemp.Trim(arToTrim);
        }

        /// <summary>
        /// Take a url and make sure it turns into a full URL.
        /// </summary>
        /// <remarks>
        /// Attempts to translate a relative URI into a full one.
        /// Processes below are based on http://msdn.microsoft.com/en-us/library/system.uri.aspx.
        /// CreateICan be problematic on Mono.  I found using *Controlled created a URI that
        /// Was not relative (upon field check AbsoluteUri populated.  The full parsing I
        /// think was off for a single slash link: See below
        /// 
        /// 2010.11.09 - Fixed to not replace link URL segment or host settings.
        /// </remarks>
        /// <param name="strHostPageURL">The host URL the target URL is on.</param>
        /// <param name="strURL">The potentially relative URL we want to make an absolute one out of.</param>
        /// <returns>Absolute URL</returns>
        public static string MakeFullURL(string strHostPageURL, string strURL)
        {
            // Any exception from a null or unparsable host page URL lands in the outer catch, and
            // the input is returned unchanged.
            try
            {
                // some basic/safe stuff we know for sure what to do with.
                if (strURL.StartsWith("?"))
                {
                    Uri targetURI = new Uri(strHostPageURL);
                    return strHostPageURL.Remove(strHostPageURL.Length - targetURI.Query.Length) + strURL;
                }

                // #2 Try to see if passed URL is Absolute.
                Uri uriFullURL;
                try
                {
                    // An absolute link is returned as is, with no host parts merged in.
                    uriFullURL = new Uri(strURL);
                    return uriFullURL.AbsoluteUri;
                }
                catch (Exception)
                {
                }

                // Source did not contain a valid URL.  See if we can make one relative.
                Uri uriHost = new Uri(strHostPageURL);

                // #1 - Does Page with current host info, see what we get
                Uri uriFullURL2;
                // Resolves against the host page by standard relative rules, so "/x" replaces the
                // whole host path while "x" replaces only its last segment.
                if (Uri.TryCreate(uriHost, strURL, out uriFullURL2))
                {
                    return uriFullURL2.AbsoluteUri;
                }
            }
            catch { }

            // Catch All, can't help, good luck!
            return strURL;
        }

        /// <summary>
        /// Test a string to see if it's a valid URL.
        /// </summary>
        /// <param name="strURL">URL to test.</param>
        /// <returns>true if it is an HTTP URL.</returns>
        public static bool IsValidURL(string strURL)
        {
            try
            {
                Uri uriURL;
                // Only absolute URLs count, and only the http and https schemes are accepted, so
                // ftp or file URLs return false.
                if (Uri.TryCreate(strURL, UriKind.Absolute, out uriURL))
                {
                    return ((uriURL.Scheme == Uri.UriSchemeHttp) || (uriURL.Scheme == Uri.UriSchemeHttps));
                }
            }
            catch { }

            return false;
        }
    }
}
