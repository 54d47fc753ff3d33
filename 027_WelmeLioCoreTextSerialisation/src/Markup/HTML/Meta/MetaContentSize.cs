/*
 * Measures body text while an HTML parser runs. Each non-empty text block that lies inside a p or
 * td, and not inside script or style, adds its size to every block container on the tag stack and
 * raises the text count of one block container. Sizes and counts go into the ContentTextSize and
 * ContentTextCount facts registered at OnBegin, which MetaContentAnalyser reads; the container
 * tests are static so that class can reuse BlockContainer.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta
  {
  public class MetaContentSize : IHTMLProcessor
    {
    private Fact<int> _factTextSize;

    private Fact<int> _factTextCount;

    /// <summary>
    /// Sum of all counted text across the parse; reset at OnBegin.
    /// </summary>
    private int _intTotalTextSize;

    public MetaContentSize()
      {
      }

    public int TotalTextSize
      { get { return (_intTotalTextSize); } }

    public void OnBegin( IHTMLParser htmlParser )
      {
      _intTotalTextSize = 0;
      Initialise(htmlParser);
      }

    public void OnEnd( IHTMLParser htmlParser )
      {
      }

    public void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
      {
      }

    public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText )
      {
      int iSize = elementText.ContentSize;

      if (iSize > 0)
        {
        // Text under script or style is never counted, even when that element sits inside a p.
        HTMLElement elementEmbed = htmlParser.TagStack.Find(EmbeddedContent);
        if (elementEmbed != null)
          return;

        // Text outside any p or td, such as text placed directly in a div, is skipped entirely.
        if (htmlParser.TagStack.Find(TextContainer) != null)
          {
          HTMLElement elementBlock = htmlParser.TagStack.Find(BlockContainer);
          if (elementBlock != null)
            _factTextCount[elementBlock]++;

          // Example: 40 characters in body > div > p add 40 to both body and div and 40 to the
          // total, while only the container Find returned has its count raised by one.
          foreach (HTMLElement element in htmlParser.TagStack.Iterate(BlockContainer))
            _factTextSize[element] += iSize;
          _intTotalTextSize += iSize;
          }
        }
      }

    public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose )
      {
      }

    public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText )
      {
      }

    public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText )
      {
      }

    private void Initialise(IHTMLParser htmlParser)
      {
      _factTextSize = htmlParser.MetaData.Facts.Register<int>("ContentTextSize");
      _factTextCount = htmlParser.MetaData.Facts.Register<int>("ContentTextCount");
      }

    public static bool BlockContainer(HTMLElement htmlElement)
      {
      switch (htmlElement.NameID)
        {
        case TagID.article:
        case TagID.body:
        case TagID.div:
        case TagID.footer:
        case TagID.header:
        case TagID.section:
          return true;
        default:
          return false;
        }
      }

    public static bool EmbeddedContent(HTMLElement htmlElement)
      {
      switch (htmlElement.NameID)
        {
        case TagID.script:
        case TagID.style:
          return true;
        default:
          return false;
        }
      }

    public static bool TextContainer(HTMLElement htmlElement)
      {
      switch (htmlElement.NameID)
        {
        case TagID.p:
        case TagID.td:
          return true;
        default:
          return false;
        }
      }
    }

  }
