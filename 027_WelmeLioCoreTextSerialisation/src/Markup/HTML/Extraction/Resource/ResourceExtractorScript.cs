/*
 * Gathers the URLs of external resources: src of script and iframe tags and href of link tags,
 * each added to _Links with its full form from MakeFullURL. Link tags also give their rel value as
 * the entry's name; script and iframe entries get no name. Tags lacking the attribute, and all
 * other callbacks, are ignored.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction.Resource
{
    public class ResourceExtractorScript : ResourceExtractor
    {
        public ResourceExtractorScript()
        {
        }

        public ResourceExtractorScript(string strBaseAddress) : base(strBaseAddress)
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
                case TagID.script:
                // script and iframe share one path, reading only src.
                case TagID.iframe:

                    string strURL = elementOpen.ParsedParamters["src"];

                    if (!string.IsNullOrEmpty(strURL))
                        _Links.Add(strURL, MakeFullURL(strURL));
                    break;

                case TagID.link:

                    string strHref = elementOpen.ParsedParamters["href"];

                    if (!string.IsNullOrEmpty(strHref))
                    {
                        // rel is read only for a link tag with a non-empty href.
                        string strRel = elementOpen.ParsedParamters["rel"];

                        // rel is added as read, without the _Cleaner step the other extractors
                        // apply to names.
                        _Links.Add(strHref, MakeFullURL(strHref)).AddName(strRel);
                    }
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
