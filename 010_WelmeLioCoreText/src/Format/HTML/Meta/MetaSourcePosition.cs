/*
 * Stores, for each element the parser reports, the span of source text it covers, as a
 * TextPosition fact of start and length. It only works when the parser also implements
 * IHTMLParserStream; otherwise the fact is never registered and every handler does nothing. The
 * _intSourcePos cursor holds where the previous element ended, so the spans of consecutive events
 * join without gaps. OnBegin has to run before any other handler, and OnEnd switches recording off
 * until the next OnBegin.
 */
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using WelmeLio.Core.Text.Format.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Format.Shared.Collections;

namespace WelmeLio.Core.Text.Format.HTML.Meta
{
  public class MetaSourcePosition : IHTMLProcessor
  {
    #region Fields

    /// <summary>
    /// Null when the parser cannot report a stream position; each handler checks it before doing
    /// anything.
    /// </summary>
    private IHTMLParserStream _parserStream;

    /// <summary>
    /// Source offset where the previous recorded element ended, which is also where the next span
    /// starts.
    /// </summary>
    private int _intSourcePos;

    // Attatched Facts.
    private Fact<TextPosition> _factPosition;

    #endregion Fields

    #region Constructors

    public MetaSourcePosition()
    {

    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    public void OnBegin( IHTMLParser htmlParser )
    {
      // A failed cast leaves the fact unregistered, so AddPosition's null check also blocks
      // writes.
      _parserStream = htmlParser as IHTMLParserStream;
      if( _parserStream != null )
      {
        Initialise( htmlParser );
      }

      // Reset on every parse so the first element's span starts at offset 0.
      _intSourcePos = 0;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    public void OnEnd( IHTMLParser htmlParser )
    {
      // Clearing both fields makes later handler calls do nothing until OnBegin runs again.
      _parserStream = null;
      _factPosition = null;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementOpen"></param>
    public void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
    {
      if( _parserStream != null )
      {
        // The stream position when the event fires is taken as the element's end: if the cursor is
        // 10 and the position is 25, the element gets TextPosition(10, 15) and the cursor moves to
        // 25.
        int intSourcePosEnd = _parserStream.SourcePosition;

        AddPosition( elementOpen, _intSourcePos, intSourcePosEnd );

        _intSourcePos = intSourcePosEnd;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementText"></param>
    public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText )
    {
      if( _parserStream != null )
      {
        // Text blocks, close tags, directives and comments repeat the open-tag step, so every
        // reported element gets its own span.
        int intSourcePosEnd = _parserStream.SourcePosition;

        AddPosition( elementText, _intSourcePos, intSourcePosEnd );

        _intSourcePos = intSourcePosEnd;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementClose"></param>
    public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose )
    {
      if( _parserStream != null )
      {
        int intSourcePosEnd = _parserStream.SourcePosition;

        AddPosition( elementClose, _intSourcePos, intSourcePosEnd );

        _intSourcePos = intSourcePosEnd;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementText"></param>
    public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText )
    {
      if( _parserStream != null )
      {
        int intSourcePosEnd = _parserStream.SourcePosition;

        AddPosition( elementText, _intSourcePos, intSourcePosEnd );

        _intSourcePos = intSourcePosEnd;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementText"></param>
    public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText )
    {
      if( _parserStream != null )
      {
        int intSourcePosEnd = _parserStream.SourcePosition;

        AddPosition( elementText, _intSourcePos, intSourcePosEnd );

        _intSourcePos = intSourcePosEnd;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name=""></param>
    private void Initialise( IHTMLParser htmlParser )
    {
      // Code that looks this fact up by name must use this exact spelling; elements that were
      // never recorded read as TextPosition.Empty.
      _factPosition = htmlParser.MetaData.Facts.Register<TextPosition>( "SourcePostion", TextPosition.Empty );
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlElement"></param>
    /// <param name="intStartPos"></param>
    /// <param name="intEndPos"></param>
    private void AddPosition( HTMLElement htmlElement, int intStartPos, int intEndPos )
    {
      if( _factPosition != null )
      {
        TextPosition textPosition = new TextPosition( intStartPos, intEndPos - intStartPos );

        // Assigning through the indexer replaces any span already stored for this element.
        _factPosition[ htmlElement ] = textPosition;
      }
    }

    #endregion Methods
  }
}
