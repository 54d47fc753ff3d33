/*
 * Collects anchor hrefs together with their visible text, and optionally bare URLs found in plain
 * text. OnOpenTag adds the href of an a tag and remembers it in _strLastURL. Later text blocks are
 * buffered, and OnCloseTag attaches the cleaned text as a name once the anchor ends, then clears
 * that state. When no anchor is being captured and text processing is on, each text block is
 * scanned by TextLinkProcessor instead. Text inside any element TagFormat.IsEmbedded reports is
 * skipped. An optional filter decides which URLs are kept.
 */
using System;
using System.Text;
using WelmeLio.Core.Shared;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
  public class ResourceExtractorLink : ResourceExtractor
  {
    /// <summary>
    /// Used whenever the map gives no type, for anchors and for URLs found in text alike.
    /// </summary>
    private readonly MIMEType _mimeTypeDefault = new MIMEType(FileDisposition.text, "html");
    private readonly StringBuilder _sbLinkText = new StringBuilder();
    private readonly Func<string, bool> _funcFilter;
    private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();
    private readonly TextLinkProcessor _textProcessor;
    /// <summary>
    /// Key of the anchor whose text is being gathered, or null. While it is set, text goes to the
    /// buffer and is not scanned.
    /// </summary>
    private string _strLastURL;

    public ResourceExtractorLink()
      : this(null, true, null)
    {
    }

    public ResourceExtractorLink(bool bProcessText)
      : this(null, bProcessText, null)
    {
    }

    public ResourceExtractorLink(bool bProcessText, Func<string, bool> funcFilter)
      : this(null, bProcessText, funcFilter)
    {
    }


    public ResourceExtractorLink(MIMETypeFileMap mimeTypeFileMap)
      : this(mimeTypeFileMap, true, null)
    {
    }

    public ResourceExtractorLink(MIMETypeFileMap mimeTypeFileMap, Func<string, bool> funcFilter)
      : this(mimeTypeFileMap, true, funcFilter)
    {
    }

    public ResourceExtractorLink(MIMETypeFileMap mimeTypeFileMap, bool bProcessText, Func<string, bool> funcFilter)
      : base(mimeTypeFileMap)
    {
      // With false there is no processor, so text outside anchors is ignored.
      if (bProcessText)
        _textProcessor = new TextLinkProcessor();

      _funcFilter = funcFilter;
    }

    public override void OnBegin(IHTMLParser htmlParser)
    {
    }

    public override void OnEnd(IHTMLParser htmlParser)
    {
    }

    public override void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
    {
      if (elementOpen.NameID == TagID.a)
      {
        // The decoded raw href is the collection key. The filter, however, is applied to the full
        // URL.
        string strLinkURL = _textDecoder.Decode(elementOpen.ParsedParameters["href"]);

        if (!string.IsNullOrEmpty(strLinkURL))
        {
          string strFullURL = MakeFullURL(strLinkURL);

          if (FilterURL(strFullURL))
          {
            _Links.Add(strLinkURL, strFullURL, GetContentType(strLinkURL, _mimeTypeDefault));

            // Set only when the link was kept, so a filtered-out anchor leaves _strLastURL
            // unchanged.
            _strLastURL = strLinkURL;
          }
        }
      }
    }

    public override void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      // IndexOf searches from index 0 and returns -1 when no open tag matches. Any embedded
      // ancestor suppresses the text.
      if (-1 != htmlParser.TagStack.IndexOf(0, el => TagFormat.IsEmbedded(el.NameID)))
        return;

      if (!string.IsNullOrEmpty(_strLastURL))
        _sbLinkText.Append(elementText.Content);
      else if (null != _textProcessor)
      {
        foreach (string strLinkURL in _textProcessor.ParseSource(elementText.Content))
        {
          // Here the filter sees the URL exactly as found, with no base address applied.
          if (FilterURL(strLinkURL))
            _Links.Add(strLinkURL, strLinkURL, GetContentType(strLinkURL, _mimeTypeDefault));
        }
      }
    }

    public override void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
    {
      if (string.IsNullOrEmpty(_strLastURL))
        return;

      // Capture ends on the anchor's own close tag, or on any close tag once no a is left on the
      // stack. For <a href="x"><b>t</b>, closing b keeps capturing because a is still open.
      if (elementClose.NameID == TagID.a || !htmlParser.TagStack.Contains(TagID.a))
      {
        // Looks up the entry by the raw href, the same key passed to Add in OnOpenTag. The buffer
        // is then emptied for the next anchor.
        _Links[_strLastURL].AddName(_Cleaner.CleanText(_sbLinkText.ToString()));
        _sbLinkText.Length = 0;
        _strLastURL = null;
      }
    }

    public override void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
    {
    }

    public override void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
    {
    }

    /// <summary>
    /// Without a filter every URL passes, even an empty one. With a filter, an empty URL is
    /// rejected before the filter is called.
    /// </summary>
    private bool FilterURL(string strURL)
    {
      if (null == _funcFilter)
        return true;
      if (string.IsNullOrEmpty(strURL))
        return false;
      return _funcFilter(strURL);
    }
  }
}
