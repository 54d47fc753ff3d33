/*
 * Totals text size per element during a parse without any filtering: each non-empty text block
 * adds its size to every element on the tag stack and raises the text count of the stack's
 * LastElement. Results go to the TextSize and TextCount facts registered at OnBegin.
 */
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta
  {
  public class MetaTextSize : IHTMLProcessor
    {
    private Fact<int> _factTextSize;

    private Fact<int> _factTextCount;

    private int _intTotalTextSize;

    public MetaTextSize()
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
        HTMLElement elementLast = htmlParser.TagStack.LastElement;
        // With an empty tag stack no count is raised, but the total still grows.
        if (elementLast != null) 
          _factTextCount[elementLast]++;

        // Example: 12 characters inside html > body > span add 12 to all three elements and to the
        // total.
        foreach (HTMLElement element in htmlParser.TagStack.Iterate())
          _factTextSize[element] += iSize;
        _intTotalTextSize += iSize;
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

    private void Initialise( IHTMLParser htmlParser )
      {
      _factTextSize = htmlParser.MetaData.Facts.Register<int>("TextSize");
      _factTextCount = htmlParser.MetaData.Facts.Register<int>("TextCount");
      }

    }

  }
