/*
 * Exception that records a URL and a content type, both set once in the constructor and exposed
 * through read-only properties for whoever catches it.
 */
using System;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Extras
{
    public class BadContentTypeException : ApplicationException
    {
        private readonly string _strURL;
        private readonly string _strContentType;

        /// <summary>
        /// Passes no message to the base class, so these two values are the only details this
        /// exception adds.
        /// </summary>
        public BadContentTypeException(string strUrl, string strContentType)
        {
            _strURL = strUrl;
            _strContentType = strContentType;
        }

        public string URL
        {
            get
            {
                return _strURL;
            }
        }

        public string ContentType
        {
            get
            {
                return _strContentType;
            }
        }
    }
}
