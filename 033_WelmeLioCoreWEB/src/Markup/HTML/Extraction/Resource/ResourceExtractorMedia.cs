/*
 * Gathers resource URLs from opening tags only: iframe, script and img or input src, plus link
 * href. Each non-empty decoded URL is added with its full URL and a content type from the optional
 * map. That type is null when the map has no entry, because no default is passed. A link records
 * its rel value as the name, and img or input record their cleaned alt text. The text, comment,
 * directive and close callbacks do nothing, so the tag stack and text content play no part.
 */
using WelmeLio.Core.Shared;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
  public class ResourceExtractorMedia : ResourceExtractor
  {
    private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

    /// <summary>
    /// Uses the base constructor without a map, so every content type is null.
    /// </summary>
    public ResourceExtractorMedia()
    {
    }

    public ResourceExtractorMedia(MIMETypeFileMap mimeTypeFileMap)
      : base(mimeTypeFileMap)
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
      string strLinkURL;
      string strLinkText;

      switch (elementOpen.NameID)
      {
        case TagID.iframe:
        {
          strLinkURL = _textDecoder.Decode(elementOpen.ParsedParameters["src"]);
          if (!string.IsNullOrEmpty(strLinkURL))
            _Links.Add(strLinkURL, MakeFullURL(strLinkURL), GetContentType(strLinkURL));
          break;
        }
        case TagID.link:
        {
          strLinkURL = _textDecoder.Decode(elementOpen.ParsedParameters["href"]);
          // rel is stored as read, neither decoded nor cleaned, unlike alt below.
          strLinkText = elementOpen.ParsedParameters["rel"];
          if (!string.IsNullOrEmpty(strLinkURL))
            _Links.Add(strLinkURL, MakeFullURL(strLinkURL), GetContentType(strLinkURL)).AddName(strLinkText);
          break;
        }
        // input is handled like img and reads the same src and alt attributes.
        case TagID.img:
        case TagID.input:
        {
          strLinkURL = _textDecoder.Decode(elementOpen.ParsedParameters["src"]);
          strLinkText = elementOpen.ParsedParameters["alt"];
          if (!string.IsNullOrEmpty(strLinkURL))
            _Links.Add(strLinkURL, MakeFullURL(strLinkURL), GetContentType(strLinkURL)).AddName(_Cleaner.CleanText(strLinkText));
          break;
        }
        case TagID.script:
        {
          strLinkURL = _textDecoder.Decode(elementOpen.ParsedParameters["src"]);
          if (!string.IsNullOrEmpty(strLinkURL))
            _Links.Add(strLinkURL, MakeFullURL(strLinkURL), GetContentType(strLinkURL));
          break;
        }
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
