using System;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using WelmeLio.Core.Text.Format.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Format.HTML.Meta
{
  /// <summary>
  /// Processor that measures visible text for every element, with no block filtering.
  /// </summary>
  public class MetaTextSize : IHTMLProcessor
  {
    #region Fields

    private HTMLTextDecoder _textDecoder;

    // Attatched Facts.
    private Fact<int> _factTextSize;
    private Fact<int> _factTextCount;

    private int _intTotalTextSize;

    #endregion Fields

    #region Constructors

    public MetaTextSize()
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
      // The total is reset per parse because one instance can be reused.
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
        // Do not count language script text..
        if( htmlParser.TagStack.Find( MetaFilters.ScriptContainer ) != null )
        {
          return;
        }

        // Count for current node..
        HTMLElement htmlElement = htmlParser.TagStack.LastElement;
        if( htmlElement != null )
        {
          // The count goes to the innermost open element only; text outside any element is not
          // counted.
          _factTextCount[ htmlElement ]++;
        }

        // Sum the text size for all nodes in the stack..
        foreach( HTMLElement otherElement in htmlParser.TagStack.Iterate() )
        {
          // Every open element gets the full length, so a parent's size is at least the sum of its
          // children's.
          _factTextSize[ otherElement ] += intLength;
        }

        _intTotalTextSize += intLength;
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
      _factTextSize = htmlParser.MetaData.Facts.Register<int>( "TextSize" );
      _factTextCount = htmlParser.MetaData.Facts.Register<int>( "TextCount" );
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

      // Whitespace is removed after decoding, so entities count as one character and spaces not at
      // all.
      return Regex.Replace( _textDecoder.Decode( htmlText ), @"\s*", string.Empty );
    }

    #endregion Methods
  }
}
