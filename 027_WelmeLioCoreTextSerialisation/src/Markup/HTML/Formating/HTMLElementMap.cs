/*
 * Sits between an HTML parser and a formatter, forwarding each parser callback to the formatter
 * and recording which range of formatted output each source element produced. An element's source
 * span comes from the SourcePostion fact, which MetaSourcePosition registers, so that fact must
 * already be registered when OnBegin here looks it up. Each element callback reads the formatter's
 * output position, delegates, reads it again, and stores the source span against that output range
 * in the shared mapping collection, which OnBegin clears.
 */
using WelmeLio.Core.Text.Serialisation.Collections;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Formating {
    public class HTMLElementMap : IHTMLProcessor
    {
    private readonly IHTMLFormater _htmlFormater;

    private readonly TextPositionMapCollection _positionMappings;
    
    /// <summary>
    /// Null when the parser has no position fact, and again after OnEnd.
    /// </summary>
    private Fact<TextPosition> _factPosition;


    public HTMLElementMap(IHTMLFormater htmlFormater, TextPositionMapCollection positionMappings)
      {
      _htmlFormater = htmlFormater;
      _positionMappings = positionMappings;
      }

    public TextPositionMapCollection PositionMap
      { get { return (_positionMappings); } }

    public void OnBegin(IHTMLParser htmlParser)
      {
      Initialise(htmlParser);
      // Mappings from an earlier parse are discarded before the formatter starts.
      _positionMappings.Clear();
      _htmlFormater.OnBegin(htmlParser);
      }

    public void OnEnd(IHTMLParser htmlParser)
      {
      _htmlFormater.OnEnd(htmlParser);
      _factPosition = null;
      }

    public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
      {
      // Without the position fact the element is not passed on to the formatter or recorded in the
      // map.
      if (_factPosition == null)
        return;

      // Output position is read before delegating so the recorded range covers exactly what the
      // formatter wrote; e.g. 120 before and 135 after maps the tag's source span to output 120
      // through 135.
      int iOutpPos = _htmlFormater.OutputPosition;
      TextPosition textPosition = GetPosition(elementOpen);

      _htmlFormater.OnOpenTag(htmlParser, elementOpen, bSingle);

      // Elements with no recorded source span read as Empty, the fact's default, and get no
      // mapping.
      if (textPosition != TextPosition.Empty)
        _positionMappings.AddPositions(textPosition, iOutpPos, _htmlFormater.OutputPosition);
      }

    public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
      {
      if (_factPosition == null)
        return;

      int iOutpPos = _htmlFormater.OutputPosition;
      TextPosition textPosition = GetPosition(elementText);

      _htmlFormater.OnTextBlock(htmlParser, elementText);

      if (textPosition != TextPosition.Empty)
        _positionMappings.AddPositions(textPosition, iOutpPos, _htmlFormater.OutputPosition);
      }

    public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
      {
      if (_factPosition == null)
        return;

      int iOutpPos = _htmlFormater.OutputPosition;
      TextPosition textPosition = GetPosition(elementClose);

      _htmlFormater.OnCloseTag(htmlParser, elementClose);

      if (textPosition != TextPosition.Empty)
        _positionMappings.AddPositions(textPosition, iOutpPos, _htmlFormater.OutputPosition);
      }

    public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
      {
      if (_factPosition == null)
        return;

      int iOutpPos = _htmlFormater.OutputPosition;
      TextPosition textPosition = GetPosition(elementText);

      _htmlFormater.OnDirective(htmlParser, elementText);

      if (textPosition != TextPosition.Empty)
        _positionMappings.AddPositions(textPosition, iOutpPos, _htmlFormater.OutputPosition);
      }

    public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
      {
      if (_factPosition == null)
        return;

      int iOutpPos = _htmlFormater.OutputPosition;
      TextPosition textPosition = GetPosition(elementText);

      _htmlFormater.OnComment(htmlParser, elementText);

      if (textPosition != TextPosition.Empty)
        _positionMappings.AddPositions(textPosition, iOutpPos, _htmlFormater.OutputPosition);
      }

    private void Initialise(IHTMLParser htmlParser)
      {
      _factPosition = htmlParser.MetaData.Facts.Find<TextPosition>("SourcePostion");
      }

    private TextPosition GetPosition(HTMLElement htmlElement)
      { 
      if (_factPosition != null)
        return(_factPosition[htmlElement]);
      return (TextPosition.Empty);
      }
    }
  }
