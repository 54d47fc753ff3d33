/*
 * Turns the raw structures found by the generic markup parser into HTML elements, resolving tag
 * names to TagID values. After each element it adjusts parser state: opening script or style
 * starts an embedded block, and tags whose inner text is formatted switch whitespace compaction
 * off until a matching close tag turns it back on.
 */
using WelmeLio.Core.Shared;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Document;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.Markup.Parser;

namespace WelmeLio.Core.Text.Format.HTML.Parsing
{
  public class HTMLParserInline : MarkUpParser<HTMLElement>
  {
    #region Fields

    private readonly EnumCache<TagID> _tagIDCache;

    #endregion Fields

    #region Constructors

    public HTMLParserInline()
    {
      // Resolves tag names to TagID values, giving TagID.Unknown for names it cannot match, within
      // the HTMLExtra.MAX_TAG_LENGTH bound.
      _tagIDCache = new EnumCache<TagID>( TagID.Unknown, HTMLExtra.MAX_TAG_LENGTH );
    }

    #endregion Constructors

    #region Methods

    protected override HTMLElement CreateElement( Markup.Elements.StructureType structTag, string strName, string strContent )
    {

      switch( structTag )
      {
        // Open and self-closing tags both become HTMLElementOpen; the structure type passed in
        // tells them apart.
        case Markup.Elements.StructureType.TagOpen:
        case Markup.Elements.StructureType.TagSingle:
          {
            return new HTMLElementOpen( structTag, _tagIDCache.Parse( strName ), strName, strContent );
          }
        case Markup.Elements.StructureType.TagClose:
          {
            return new HTMLElementClose( structTag, _tagIDCache.Parse( strName ), strName, strContent );
          }
        case Markup.Elements.StructureType.Xml:
        case Markup.Elements.StructureType.Directive:
          {
            // Xml declarations and directives keep their name; every other structure, text
            // included, keeps only its content.
            return new HTMLElementText( structTag, strName, strContent );
          }
        default:
          {
            return new HTMLElementText( structTag, strContent );
          }
      }
    }

    protected override void PreProcessElement( HTMLElement elementProcess )
    {
      // Nothing to do....
    }

    protected override void PostProcessElement( HTMLElement elementProcess )
    {
      // When inline..
      switch( elementProcess )
      {
        case HTMLElementOpen elementOpen:
          {
            switch( elementProcess.NameID )
            {
              case TagID.script:
              case TagID.style:
                {
                  // Passes the tag's enum name, for example "script", to the base parser's
                  // embedded-block handling.
                  EnterEmbeddedBlock( elementProcess.NameID.ToString() );
                  break;
                }
            }

            // When inline..
            if( TagFormat.FormatedInnerText( elementProcess.NameID ) == true )
            {
              // Once compaction is off, the whitespace inside the tag's text is left as it is.
              CompactWhiteSpace = false;
            }

            break;
          }
        case HTMLElementClose elementClose:
          {
            // Only a close tag of a tag with formatted inner text restores compaction; closing
            // any other tag leaves it off.
            if( CompactWhiteSpace == false )
            {
              // When inline..
              if( TagFormat.FormatedInnerText( elementProcess.NameID ) == true )
              {
                CompactWhiteSpace = true;
              }
            }

            break;
          }
      }
    }

    #endregion Methods
  }
}
