/*
 * Records, for each parsed element, the span of source text consumed since the previous element
 * callback, storing it in the SourcePostion fact as a TextPosition of start and length. It works
 * only when the parser also implements IHTMLParserStream; otherwise no fact is registered and
 * every callback does nothing. Spans are contiguous, since each one starts where the last ended,
 * beginning at zero.
 */
using WelmeLio.Core.Text.Serialisation.Collections;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta
  {
  public class MetaSourcePosition : IHTMLProcessor
    {
    private IHTMLParserStream _parserStream;

    /// <summary>
    /// Source offset where the previous element ended; the next element's span starts here.
    /// </summary>
    private int _intSourcePos;

    private Fact<TextPosition> _factPosition;

    public MetaSourcePosition()
      {
      }

    public void OnBegin( IHTMLParser htmlParser )
      {
      _parserStream = htmlParser as IHTMLParserStream;
      if (_parserStream != null)
        Initialise(htmlParser);
      _intSourcePos = 0;
      }

    public void OnEnd( IHTMLParser htmlParser )
      {
      _parserStream = null;
      _factPosition = null;
      }

    public void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
      {
      if (_parserStream != null)
        {
        int iPos = _parserStream.SourcePosition;
        AddPosition(elementOpen, _intSourcePos, iPos);
        _intSourcePos = iPos;
        }
      }

    public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText )
      {
      if (_parserStream != null)
        {
        int iPos = _parserStream.SourcePosition;
        AddPosition(elementText, _intSourcePos, iPos);
        _intSourcePos = iPos;
        }
      }

    public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose )
      {
      if (_parserStream != null)
        {
        int iPos = _parserStream.SourcePosition;
        AddPosition(elementClose, _intSourcePos, iPos);
        _intSourcePos = iPos;
        }
      }

    public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText )
      {
      if (_parserStream != null)
        {
        int iPos = _parserStream.SourcePosition;
        AddPosition(elementText, _intSourcePos, iPos);
        _intSourcePos = iPos;
        }
      }

    public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText )
      {
      if (_parserStream != null)
        {
        int iPos = _parserStream.SourcePosition;
        AddPosition(elementText, _intSourcePos, iPos);
        _intSourcePos = iPos;
        }
      }

    private void Initialise( IHTMLParser htmlParser )
      {
      // Registered with Empty as the default, so elements never given a span read as Empty, which
      // HTMLElementMap treats as unmapped.
      _factPosition = htmlParser.MetaData.Facts.Register<TextPosition>("SourcePostion", TextPosition.Empty);
      }

    private void AddPosition( HTMLElement htmlElement, int intStartPos, int intEndPos )
      {
      if (_factPosition != null)
        {
        // Example: a previous end of 10 and a current stream position of 25 give a span starting
        // at 10 with length 15.
        TextPosition textPosition = new TextPosition(intStartPos, intEndPos - intStartPos);
        _factPosition[htmlElement] = textPosition;
        }
      }
    }
  }
