using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using WelmeLio.Core.Text.Format.HTML.Meta.Attatched;

namespace WelmeLio.Core.Text.Format.HTML.Meta
{
  /// <summary>
  /// Processor that counts headings, images and code-like tags per enclosing page block.
  /// </summary>
  public class MetaContentTagCount : IHTMLProcessor
  {
    #region Fields

    // Attatched Facts.
    private Fact<int> _factHeaderCount;
    private Fact<int> _factSpecificCount;
    private Fact<int> _factImgCount;

    #endregion Fields

    #region Constructors

    public MetaContentTagCount()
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
      // Stays null for tags that are not counted, which skips the update below.
      IFact fact = null;

      switch( elementOpen.NameID )
      {
        // Only h1 and h2 are counted as headers; h3 to h6 are not counted.
        case TagID.h1:
        case TagID.h2:
          {
            fact = _factHeaderCount;
            break;
          }
        case TagID.img:
          {
            fact = _factImgCount;
            break;
          }
        default:
          {
            // Tags such as pre, code and blockquote are counted together as one kind.
            if( MetaFilters.TextContainerSpecific( elementOpen ) == true )
            {
              fact = _factSpecificCount;
            }

            break;
          }
      }

      if( fact != null )
      {
        // The count goes to the nearest open block container; a tag with no block above it is not
        // counted anywhere.
        HTMLElement htmlElement = htmlParser.TagStack.Find( MetaFilters.BlockContainer );
        if( htmlElement != null )
        {
          // Read and write go through the untyped IFact, so the fact in use must hold int values.
          int intCount = fact.GetValue<int>( htmlElement );
          fact.SetValue<int>( htmlElement, intCount + 1 );
        }
      }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="htmlParser"></param>
    /// <param name="elementText"></param>
    public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText )
    {
      // Nothing to do for text blocks..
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
      // Registration is redone on each begin so the facts belong to the current parse.
      _factHeaderCount = htmlParser.MetaData.Facts.Register<int>( "ContentHeaderCount" );
      _factSpecificCount = htmlParser.MetaData.Facts.Register<int>( "ContentSpecificCount" );
      _factImgCount = htmlParser.MetaData.Facts.Register<int>( "ContentImgCount" );
    }

    #endregion Methods
  }
}
