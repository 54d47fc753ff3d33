/*
 * Gathers image sources: each img tag with a non-empty src is added to _Links with its full form
 * from MakeFullURL, and its alt text, passed through _Cleaner, becomes that entry's name. All
 * other tags and callbacks are ignored.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction.Resource
{
    public class ResourceExtractorMedia : ResourceExtractor
    {
        public ResourceExtractorMedia()
        {
        }

        public ResourceExtractorMedia(string strBaseAddress) : base(strBaseAddress)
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
                case TagID.img:
                    string strURL = elementOpen.ParsedParamters["src"];

                    // alt is read before src is checked but used only when src is present.
                    string strAlt = elementOpen.ParsedParamters["alt"];

                    // An img without src is skipped entirely, alt included; otherwise the entry
                    // returned by Add takes the cleaned alt as a name.
                    if (!string.IsNullOrEmpty(strURL))
                        _Links.Add(strURL, MakeFullURL(strURL)).AddName(_Cleaner.CleanText(strAlt));
                    break;
            }
        }

        public override void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public override void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
        }

        public override void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public override void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }
    }
}
