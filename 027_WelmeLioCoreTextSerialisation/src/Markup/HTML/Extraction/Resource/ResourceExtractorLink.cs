/*
 * Gathers anchor targets as links and names each with the text inside its anchor. An opening a tag
 * with a non-empty href and no onclick adds the href and its full form from MakeFullURL to _Links
 * and is remembered; text blocks are collected into a buffer; the closing a tag adds the cleaned
 * buffer as a name of the remembered link and resets. The result relies on open, text and close
 * callbacks arriving in document order.
 */
using System;
using System.Text;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction.Resource
{
    public class ResourceExtractorLink : ResourceExtractor
    {
        /// <summary>
        /// Anchor text gathered between an opening and a closing a tag; emptied at both.
        /// </summary>
        private readonly StringBuilder _sbLinkText = new StringBuilder();
        /// <summary>
        /// href of the anchor being read; null once it closes.
        /// </summary>
        private string _strLastURL;

        public ResourceExtractorLink()
        {
        }

        public ResourceExtractorLink(string strBaseAddress) : base(strBaseAddress)
        {
        }

        public override void OnBegin(IHTMLParser htmlParser)
        {
        }

        public override void OnEnd(IHTMLParser htmlParser)
        {
        }

        public override void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.a:
                    // Emptied first so that text read before this anchor, or in an unclosed
                    // earlier one, is not counted as its name.
                    _sbLinkText.Length = 0;
                    string strURL = elementOpen.ParsedParamters["href"];

                    if (!string.IsNullOrEmpty(strURL))
                    {
                        string strOnClick = elementOpen.ParsedParamters["onclick"];

                        // Anchors with an onclick handler are left out of _Links.
                        if (string.IsNullOrEmpty(strOnClick))
                        {
                            _Links.Add(strURL, MakeFullURL(strURL));

                            _strLastURL = strURL;
                        }
                    }
                    break;
            }
        }

        public override void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            int intAnchorIndex = htmlParser.TagStack.IndexOf(TagID.a);

            int intContigIndex = htmlParser.TagStack.IndexOf(0,
                                                             delegate (HTMLElement el)
                                                             {
                                                                 return TagFormat.IsEmbedded(el.NameID);
                                                             });

            // Text is kept when no tag for which TagFormat.IsEmbedded holds is on the stack, or
            // when the anchor's index is above that tag's. With the anchor at 2 and such a tag at
            // 1 it is kept; with no anchor (-1) and such a tag at 0 it is dropped.
            if ((intAnchorIndex > intContigIndex) || (intContigIndex == -1))
                _sbLinkText.Append(elementText.Content);
        }

        public override void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            switch (elementClose.NameID)
            {
                case TagID.a:
                    // Only a remembered href gets a name; the close of a skipped anchor only
                    // resets the state.
                    if (!string.IsNullOrEmpty(_strLastURL))
                        _Links[_strLastURL].AddName(_Cleaner.CleanText(_sbLinkText.ToString()));

                    _sbLinkText.Length = 0;
                    _strLastURL = null;

                    break;
            }
        }

        public override void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public override void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }
    }
}
