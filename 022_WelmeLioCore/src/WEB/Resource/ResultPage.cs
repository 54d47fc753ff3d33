/*
 * Parses a fetched web page to extract its title, meta description and icon location.
 * ProcessResult takes the page text from the base class, records its length as Size, and runs
 * HTMLParser with this object as the callback target. The open, text and close callbacks fill the
 * title buffer and the fields returned by the read-only properties. IconPath falls back to the
 * site's /favicon.ico when the page declares no icon. CreateDigest is a separate static helper
 * that hashes any page text.
 */
using WelmeLio.Core.Extensions;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using URLHelper = WelmeLio.Core.WEB.Markup.HTML.Common.URLHelper;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.WEB.Resource
{
    public class ResultPage : ResultText, IHTMLProcessor
    {
        private readonly    string                      _strHeader      = string.Empty;

        /// <summary>
        /// Collects text seen inside title elements until the closing title tag turns it into
        /// _strTitle.
        /// </summary>
        private readonly    StringBuilder               _sbBuffer       = new StringBuilder();
        private readonly    URLHelper                   _urlHelper      = new URLHelper();
        private             string                      _strTitle       = string.Empty;
        private             string                      _strDescription = string.Empty;
        /// <summary>
        /// Set from a matching link tag during parsing, or filled lazily by IconPath with the
        /// favicon default.
        /// </summary>
        private             string                      _strIconPath    = string.Empty;

        /// <summary>
        /// Character count of the page text, not its byte count.
        /// </summary>
        private             long                        _lnSize;

        public ResultPage()
        {
        }

        public  string                                  Header
        {
            get
            {
                return _strHeader;
            }
        }

        public string Title
        {
            get
            {
                return _strTitle;
            }
        }

        public string Description
        {
            get
            {
                return _strDescription;
            }
        }

        public string IconPath
        {
            get
            {
                // Used only when parsing found no icon. It keeps the scheme, host and port of
                // ResponseURL, appends /favicon.ico, and caches the result so later reads skip the
                // Uri work. new Uri throws if ResponseURL is not an absolute URI.
                if ( String.IsNullOrEmpty(_strIconPath) )
                {
                    Uri     uriSource = new Uri(ResponseURL);

                    _strIconPath    = uriSource.GetLeftPart(UriPartial.Authority) + @"/favicon.ico";
                }

                return _strIconPath;
            }
        }

        public long Size
        {
            get
            {
                return _lnSize;
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of the text with MD5 and writes each of the 16 hash bytes as two
        /// upper-case hex digits, giving a 32-character string. Equal page text always gives an
        /// equal digest.
        /// </summary>
        public static string CreateDigest(string strWEBPage)
        {
            StringBuilder                               sbHash  = new StringBuilder();
            MD5CryptoServiceProvider                    md5     = new MD5CryptoServiceProvider();

            byte[]                                      abySource   = Encoding.ASCII.GetBytes(strWEBPage);
            byte[]                                      abyHash;

            abyHash = md5.ComputeHash(abySource);

            for ( int lnI = 0; lnI < abyHash.Length; lnI ++ )
                sbHash.Append(abyHash[lnI].ToString("X2"));

            return sbHash.ToString();
        }

        protected override void ProcessResult()
        {
            HTMLParser  htmlParser  = new HTMLParser();
            string      strSource   = GetPage();

            // Size is recorded before parsing; ProcessSource then invokes the callbacks below on
            // this object.
            _lnSize = strSource.Length;
            htmlParser.ProcessSource(strSource, this);
        }

        #region IHTMLProcessor Members

        /// <summary>
        /// No work at document start or end; these handlers exist because the interface requires
        /// them.
        /// </summary>
        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            ParameterBag                                    pbParams;
            TagID                                           enNameID    = elementOpen.NameID;
            switch ( enNameID )
            {
                case TagID.meta:
                    pbParams = elementOpen.ParsedParameters;
                    // Only a name of description, compared after lowercasing, is used. Other meta
                    // tags are ignored, and a later description replaces an earlier one.
                    switch ( pbParams["name"].ToLower() )
                    {
                        case "description":
                            _strDescription = pbParams["content"].Clean();
                            break;
                    }
                    break;

                case TagID.link:
                    pbParams = elementOpen.ParsedParameters;
                    // rel must be exactly icon or shortcut icon after lowercasing, so values with
                    // extra words are skipped. href is resolved against ResponseURL, and the last
                    // matching link wins.
                    switch ( pbParams["rel"].ToLower() )
                    {
                        case "icon":
                        case "shortcut icon":
                            _strIconPath = _urlHelper.MakeFullURL(ResponseURL, pbParams["href"]);
                            break;
                    }
                    break;
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Text blocks are appended only while a title tag is on the parser's stack, so a title
            // split across several blocks is joined.
            if ( htmlParser.TagStack.Contains(TagID.title) )
                _sbBuffer.Append(elementText.Content);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            switch ( elementClose.NameID )
            {
                case TagID.title:
                    // Clean is applied once to the joined text. The buffer is then emptied, so a
                    // second title element replaces the first rather than extending it.
                    _strTitle = _sbBuffer.ToString().Clean();
                    _sbBuffer.Length = 0;
                    break;
            }
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }
       
        /// <summary>
        /// Reports running until the base object is disposed.
        /// </summary>
        public bool IsRunning()
        {
            return ( ! Disposed );
        }
        #endregion
    }
}
