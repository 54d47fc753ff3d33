/*
 * Sits between a parser and a downstream processor and adds the close-tag events that HTML lets
 * authors leave out. On each open tag it looks at the parser's tag-stack entry just below the top.
 * If the new tag implicitly ends that element, it first sends a close for that element and then
 * forwards the open. For example, li after li, a block tag after p, or tr after tr each trigger
 * this. Every other event is forwarded directly. The downstream processor is called without null
 * checks, so it must be supplied.
 */
using System;
using System.Linq;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
  public class HTMLElementCheck : IHTMLProcessor
  {
    private readonly IHTMLProcessor _htmlProcessor;

    public HTMLElementCheck(IHTMLProcessor htmlProcessor)
    {
      _htmlProcessor = htmlProcessor;
    }

    public void OnBegin(IHTMLParser htmlParser)
    {
      Initialise(htmlParser);
      _htmlProcessor.OnBegin(htmlParser);
    }

    public void OnEnd(IHTMLParser htmlParser)
    {
      _htmlProcessor.OnEnd(htmlParser);
    }

    public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
    {
      // The synthesised close is sent before the open, so downstream sees the end of the earlier
      // li before the start of the next.
      HTMLElementClose elementClose = CheckForClose(htmlParser, elementOpen);
      if (elementClose != null)
        _htmlProcessor.OnCloseTag(htmlParser, elementClose);

      _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
    }

    public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      _htmlProcessor.OnTextBlock(htmlParser, elementText);
    }

    public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
    {
      _htmlProcessor.OnCloseTag(htmlParser, elementClose);
    }

    public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      _htmlProcessor.OnDirective(htmlParser, elementText);
    }

    public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
    {
      _htmlProcessor.OnComment(htmlParser, elementText);
    }

    private void Initialise(IHTMLParser htmlParser)
    {

    }

    private HTMLElementClose CheckForClose(IHTMLParser htmlParser, HTMLElementOpen elementOpen)
    {
      // With one entry or none, there is no entry below the top to compare against.
      if (htmlParser.TagStack.Count <= 1)
        return null;

      // Count - 2 picks the entry under the top: a stack of [ul, li, li] yields the first li. The
      // as cast gives null for entries that are not open elements, which skips the check.
      HTMLElementOpen elementPrev = htmlParser.TagStack[htmlParser.TagStack.Count - 2] as HTMLElementOpen;
      if (elementPrev != null)
      {
        bool bClose = false;

        switch (elementOpen.NameID)
        {
          // Only the entry directly below is checked. So for <li><b><li> the previous entry is b,
          // and no close is sent.
          case TagID.li:
            if (elementPrev.NameID == TagID.li)
              bClose = true;
            break;
          case TagID.dd:
          case TagID.dt:
            if ((elementPrev.NameID == TagID.dd) || (elementPrev.NameID == TagID.dt))
              bClose = true;
            break;
          // These tags end an open p: for <p>text<div>, a close for p is sent before the div.
          case TagID.address:
          case TagID.article:
          case TagID.aside:
          case TagID.blockquote:
          case TagID.div:
          case TagID.dl:
          case TagID.fieldset:
          case TagID.footer:
          case TagID.form:
          case TagID.h1:
          case TagID.h2:
          case TagID.h3:
          case TagID.h4:
          case TagID.h5:
          case TagID.h6:
          case TagID.header:
          case TagID.hgroup:
          case TagID.hr:
          case TagID.main:
          case TagID.nav:
          case TagID.ol:
          case TagID.p:
          case TagID.pre:
          case TagID.section:
          case TagID.table:
          case TagID.ul:
            if (elementPrev.NameID == TagID.p)
              bClose = true;
            break;
          // Each ruby annotation tag ends any preceding one of the four.
          case TagID.rb:
          case TagID.rp:
          case TagID.rt:
          case TagID.rtc:
            if ((elementPrev.NameID == TagID.rb) || (elementPrev.NameID == TagID.rp) || (elementPrev.NameID == TagID.rt) || (elementPrev.NameID == TagID.rtc))
              bClose = true;
            break;
          case TagID.optgroup:
          case TagID.option:
            if ((elementPrev.NameID == TagID.optgroup) || (elementPrev.NameID == TagID.option))
              bClose = true;
            break;
          // Any of the three table section tags ends a previous section.
          case TagID.tbody:
          case TagID.tfoot:
          case TagID.thead:
            switch (elementPrev.NameID)
            {
              case TagID.tbody:
              case TagID.tfoot:
              case TagID.thead:
                bClose = true;
                break;
            }
            break;
          case TagID.tr:
            if (elementPrev.NameID == TagID.tr)
              bClose = true;
            break;
          case TagID.td:
          case TagID.th:
            if ((elementPrev.NameID == TagID.td) || (elementPrev.NameID == TagID.th))
              bClose = true;
            break;
        }
        // CreateClose builds the close for the previous element, not for the new one.
        if (bClose)
          return elementPrev.CreateClose();
      }
      return null;
    }
  }
}
