using System;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using WelmeLio.Core.Text.Format.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Format.HTML.Meta
{
  /// <summary>
  /// Processor that measures visible text only where it sits inside a page block, to score
  /// candidate content regions.
  /// </summary>
  public class MetaContentSize : IHTMLProcessor
  {
    #region Fields

    private HTMLTextDecoder _textDecoder;

    // Attatched Facts.
    private Fact<int> _factTextSize;
    private Fact<int> _factTextCount;

    private int _intTotalTextSize;

    #endregion Fields

    #region Constructors

    public MetaContentSize()
    {

    }

    #endregion Constructors

    #region Properties

    public int TotalTextSize => _intTotalTextSize;

    #endregion Properties

    #region Methods

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    public void OnBegin( IHTMLParser htmlParser )
    {
      // The running total is reset per parse because one instance can be reused across documents.
      _intTotalTextSize = 0;
      Initialise( htmlParser );
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    public void OnEnd( IHTMLParser htmlParser )
    {

    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementOpen"></param>
    public void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
    {
      // Nothing to do for open tags..
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementText"></param>
    public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText )
    {
      string strText = CleanText( elementText.Content );
      int intLength = strText.Length;

      if( intLength > 0 )
      {
        // Text under a link, script or style anywhere up the stack is ignored, so navigation and
        // code do not inflate content size.
        if( InContaminator( htmlParser ) == true )
        {
          return;
        }

        // Stack positions of the nearest block and nearest text container; -1 when none is open.
        int intIndexBlock = htmlParser.TagStack.IndexOf( 0, MetaFilters.BlockContainer );
        int intIndexTextExt = htmlParser.TagStack.IndexOf( 0, MetaFilters.TextContainer );

        // Text counts when a text container lies above a block on the stack, or when the innermost
        // open tag is a div.
        if( ( intIndexBlock != -1 && intIndexTextExt != -1 && intIndexTextExt > intIndexBlock ) || htmlParser.TagStack.LastElementID == TagID.div )
        {
          // Count for node..
          HTMLElementOpen elementOpen = htmlParser.TagStack[ intIndexBlock ] as HTMLElementOpen;
          if( elementOpen != null )
          {
            // The count goes to the block found above; in the div-only case that index can be -1,
            // and the as-cast with a null check is what guards it.
            _factTextCount[ elementOpen ]++;
          }

          // Sum the text size for content on every content element on stack..
          foreach( HTMLElement htmlElement in htmlParser.TagStack.Iterate( node => MetaFilters.BlockContainer( node ) || MetaFilters.StructureContainer( node ) || MetaFilters.TextContainer( node ) ) )
          {
            // Every block, structure and text container still open receives the same length, so
            // outer blocks hold the sum of their contents.
            _factTextSize[ htmlElement ] += intLength;
          }

          _intTotalTextSize += intLength;
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementClose"></param>
    public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose )
    {
      // Nothing to do for close tags..
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementText"></param>
    public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText )
    {
      // Nothing to do for directive..
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementText"></param>
    public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText )
    {
      // Nothing to do for directive..
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name=""></param>
    private void Initialise( IHTMLParser htmlParser )
    {
      // Facts are registered on each begin because they belong to the parser's metadata for that
      // parse.
      _factTextSize = htmlParser.MetaData.Facts.Register<int>( "ContentTextSize" );
      _factTextCount = htmlParser.MetaData.Facts.Register<int>( "ContentTextCount" );
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlText"></param>
    /// <returns></returns>
    private string CleanText( string htmlText )
    {
      if( string.IsNullOrEmpty( htmlText ) == true )
      {
        return string.Empty;
      }

      _textDecoder = _textDecoder ?? new HTMLTextDecoder();

      // All whitespace is removed after entity decoding, so length counts visible characters; "a
      // &amp; b" decodes to "a & b" and counts 3.
      return Regex.Replace( _textDecoder.Decode( htmlText ), @"\s*", string.Empty );
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <returns></returns>
    private bool InContaminator( IHTMLParser htmlParser )
    {
      // True when any open tag on the stack is a link, script or style.
      return htmlParser.TagStack.Find( MetaFilters.TextContaminator ) != null;
    }

    #endregion Methods
  }
}
