/*
 * Sits between an HTML parser and a wrapped IHTMLProcessor, passing parse events through while
 * rewriting the document head and, optionally, making resource links absolute. A head open tag
 * diverts events into an HTMLNodeBuilder that caches the head as a tree. A head close tag, a body
 * open tag or the end of the parse patches that tree with a save comment, a base tag, a UTF-8
 * Content-Type meta and an X-UA-Compatible meta, then replays it into the wrapped processor
 * through an HTMLNodeIterator. After that, events go straight to the wrapped processor. OnBegin
 * resets this state, so one instance can handle successive documents.
 */
using System;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Common;


namespace WelmeLio.Core.WEBEngine.Processor
{
  public class PageDisplayProcessor : IHTMLProcessor
  {
    private readonly IHTMLProcessor _htmlProcessor;
    /// <summary>
    /// Used to resolve relative links, and as the base href and the save-comment URL; when null or
    /// empty those head additions are skipped, but the base target is still set.
    /// </summary>
    private string _strBaseAddress;
    private readonly bool _bLocaliseResources;
    /// <summary>
    /// Receives forwarded events: the head builder while the head is cached, otherwise the wrapped
    /// processor; null until the first event.
    /// </summary>
    private IHTMLProcessor _htmlProcCurrent;
    private HTMLNodeRoot _nodeRootHead;
    private HTMLNodeBuilder _nodeBuilderHead;
    /// <summary>
    /// Set after a cached head has been replayed, so a later body tag does not build another one.
    /// </summary>
    private bool _bHeadProcessed;

    public PageDisplayProcessor(IHTMLProcessor htmlProcessor)
      : this(false, htmlProcessor)
    {
    }

    public PageDisplayProcessor(bool bLocaliseResources, IHTMLProcessor htmlProcessor)
    {
      _bLocaliseResources = bLocaliseResources;
      _htmlProcessor = htmlProcessor;
    }

    public string BaseAddress
    {
      get
      {
        return _strBaseAddress;
      }

      set
      {
        _strBaseAddress = value;
      }
    }

    public void OnBegin(IHTMLParser htmlParser)
    {
      _htmlProcCurrent = null;
      _nodeRootHead = null;
      _nodeBuilderHead = null;
      _bHeadProcessed = false;

      _htmlProcessor.OnBegin(htmlParser);
    }

    public void OnEnd(IHTMLParser htmlParser)
    {
      CloseHeadCache(htmlParser, false);
      _htmlProcessor.OnEnd(htmlParser);
    }

    public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
    {
      CheckCurrentProcessor();

      switch (elementOpen.NameID)
      {
        case WEB.Markup.HTML.Constant.TagID.head:
          OpenHeadCache(htmlParser);
          break;
        case WEB.Markup.HTML.Constant.TagID.body:
          // bCreate is true only while no head has been replayed, so a document with no head tag
          // still gets an empty cache that is patched and replayed before its body.
          CloseHeadCache(htmlParser, !_bHeadProcessed);
          break;
      }

      if (_bLocaliseResources)
      {
        switch (elementOpen.NameID)
        {
          case WEB.Markup.HTML.Constant.TagID.a:
            {
              string strLink = elementOpen.ParsedParameters["href"];
              // Anchors that carry an onclick keep their original href.
              if (!string.IsNullOrEmpty(strLink) && string.IsNullOrEmpty(elementOpen.ParsedParameters["onclick"]))
              {
                elementOpen.ParsedParameters["href"] = URLHelper.MakeFullURL(_strBaseAddress, strLink);
              }
            }

            break;
          case WEB.Markup.HTML.Constant.TagID.img:
            {
              string strLink = elementOpen.ParsedParameters["src"];
              if (!string.IsNullOrEmpty(strLink))
              {
                elementOpen.ParsedParameters["src"] = URLHelper.MakeFullResourceURL(_strBaseAddress, strLink, true);

                // The match is case-insensitive and anywhere in the original link, so
                // "icons/logo.SVG?v=2" also gets the 32px cap, which replaces any existing style.
                if (strLink.IndexOf(".svg", StringComparison.OrdinalIgnoreCase) != -1)
                {
                  elementOpen.ParsedParameters["style"] = "max-width: 32px; max-height: 32px;";
                }
              }
            }

            break;
          case WEB.Markup.HTML.Constant.TagID.script:
            {
              string strLink = elementOpen.ParsedParameters["src"];
              if (!string.IsNullOrEmpty(strLink))
              {
                elementOpen.ParsedParameters["src"] = URLHelper.MakeFullResourceURL(_strBaseAddress, strLink, true);
              }
            }

            break;
          case WEB.Markup.HTML.Constant.TagID.link:
            {
              string strLink = elementOpen.ParsedParameters["href"];
              if (!string.IsNullOrEmpty(strLink))
              {
                elementOpen.ParsedParameters["href"] = URLHelper.MakeFullResourceURL(_strBaseAddress, strLink, true);
              }
            }

            break;
          // Frames are resolved with MakeFullURL like anchors, not with MakeFullResourceURL.
          case WEB.Markup.HTML.Constant.TagID.iframe:
          case WEB.Markup.HTML.Constant.TagID.frame:
            {
              string strLink = elementOpen.ParsedParameters["src"];
              if (!string.IsNullOrEmpty(strLink))
              {
                elementOpen.ParsedParameters["src"] = URLHelper.MakeFullURL(_strBaseAddress, strLink);
              }
            }

            break;
        }
      }

      // Forwarding comes after the head switch, so a head open tag lands in the new builder, and a
      // body tag reaches the wrapped processor after the replayed head.
      _htmlProcCurrent.OnOpenTag(htmlParser, elementOpen, bSingle);
    }

    public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      CheckCurrentProcessor();

      _htmlProcCurrent.OnTextBlock(htmlParser, elementText);
    }

    public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
    {
      CheckCurrentProcessor();

      // The head close tag is not forwarded; CloseHeadCache replays the cached head instead.
      if (elementClose.NameID == WEB.Markup.HTML.Constant.TagID.head)
      {
        CloseHeadCache(htmlParser, false);
        return;
      }

      _htmlProcCurrent.OnCloseTag(htmlParser, elementClose);
    }

    public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      CheckCurrentProcessor();

      _htmlProcCurrent.OnDirective(htmlParser, elementText);
    }

    public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      CheckCurrentProcessor();

      _htmlProcCurrent.OnComment(htmlParser, elementText);
    }

    /// <summary>
    /// A head tag always starts a new cache, even after one has been replayed, and replaces any
    /// cache still open.
    /// </summary>
    private void OpenHeadCache(IHTMLParser htmlParser)
    {
      _nodeRootHead = new HTMLNodeRoot();
      _nodeBuilderHead = new HTMLNodeBuilder(_nodeRootHead);
      _htmlProcCurrent = _nodeBuilderHead;
      _nodeBuilderHead.OnBegin(htmlParser);
    }

    private void CloseHeadCache(IHTMLParser htmlParser, bool bCreate)
    {
      if (_nodeRootHead == null && bCreate)
      {
        _nodeRootHead = new HTMLNodeRoot();
      }

      if (_nodeRootHead != null)
      {
        // INFO: insert save comment
        if (!string.IsNullOrEmpty(_strBaseAddress)) _nodeRootHead.Children.Insert(0, new HTMLElementText(WEB.Markup.ML.Elements.StructureType.Comment, $" saved from url={_strBaseAddress} "));

        var tagHead = _nodeRootHead.Children.FindAdd(WEB.Markup.HTML.Constant.TagID.head, false);
        var tagBase = tagHead.Children.FindAdd(WEB.Markup.HTML.Constant.TagID.@base, true);

        if (!string.IsNullOrEmpty(_strBaseAddress)) tagBase.OpenElement.ParsedParameters["href"] = _strBaseAddress;
        tagBase.OpenElement.ParsedParameters["target"] = "_blank";

        tagHead.Children.MoveTop(tagBase);

        // INFO: insert content type
        var tagMetaContentType = tagHead.Children.FindFirst(tag => string.Equals(tag.OpenElement?.ParsedParameters["http-equiv"], "Content-Type", StringComparison.OrdinalIgnoreCase));

        // An existing Content-Type meta, matched case-insensitively, is reused and its content
        // forced to UTF-8; otherwise a new meta is inserted.
        if (tagMetaContentType == null)
        {
          tagMetaContentType = tagHead.Children.Insert(0, WEB.Markup.HTML.Constant.TagID.meta, true);
        }

        tagMetaContentType.OpenElement.ParsedParameters["http-equiv"] = "Content-Type";
        tagMetaContentType.OpenElement.ParsedParameters["content"] = "text/html; charset=utf-8";

        tagHead.Children.MoveTop(tagMetaContentType);

        // INFO: insert ribbon compatibility as first tag in header to avoid detection delays
        var tagMetaRibbonCompatibility = tagHead.Children.FindFirst(tag => string.Equals(tag.OpenElement?.ParsedParameters["http-equiv"], "X-UA-Compatible", StringComparison.OrdinalIgnoreCase));

        if (tagMetaRibbonCompatibility == null)
        {
          tagMetaRibbonCompatibility = tagHead.Children.Insert(0, WEB.Markup.HTML.Constant.TagID.meta, true);
        }

        tagMetaRibbonCompatibility.OpenElement.ParsedParameters["http-equiv"] = "X-UA-Compatible";
        tagMetaRibbonCompatibility.OpenElement.ParsedParameters["content"] = "IE=edge,chrome=1";

        // The three MoveTop calls leave the head starting with X-UA-Compatible, then Content-Type,
        // then base, because each later move goes in front of the earlier ones.
        tagHead.Children.MoveTop(tagMetaRibbonCompatibility);
      }

      if (_nodeRootHead != null)
      {
        // When the cache was created only for a body tag, there is no builder to end.
        _nodeBuilderHead?.OnEnd(htmlParser);

        var ioHTMLNodeIterator = new HTMLNodeIterator(_nodeRootHead);

        // Replays the patched head into the wrapped processor before any further event reaches it.
        ioHTMLNodeIterator.PumpProcessor(_htmlProcessor, null);

        _htmlProcCurrent = _htmlProcessor;

        // Clearing the cache makes a later CloseHeadCache call, for example from OnEnd, do nothing
        // unless a new head opens.
        _nodeRootHead = null;
        _nodeBuilderHead = null;
        _bHeadProcessed = true;
      }
    }

    private void CheckCurrentProcessor()
    {
      // Falls back to the wrapped processor when nothing is caching the head.
      _htmlProcCurrent ??= _htmlProcessor;
    }
  }
}
