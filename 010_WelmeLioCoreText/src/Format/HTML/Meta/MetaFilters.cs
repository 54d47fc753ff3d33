/*
 * Static predicates sort an element by its NameID into tag sets that the meta processors test
 * against the parser's tag stack. Block containers find the block that receives per-block counts,
 * text containers and structure containers decide which stack entries collect text size, and
 * contaminators or script containers make text be skipped. None of them keep state, so any
 * processor may call them in any order. All but MediaElement and ContentElement read NameID
 * directly, so they need a non-null element.
 */
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;

namespace WelmeLio.Core.Text.Format.HTML.Meta
{
  public static class MetaFilters
  {
    #region Methods

    /// <summary>
    /// MetaTextSize drops a text block when any element on the tag stack matches this set.
    /// </summary>
    public static bool ScriptContainer( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        case TagID.script:
        case TagID.style:
          {
            return true;
          }
        default:
          {
            return false;
          }
      }
    }

    /// <summary>
    /// MetaContentSize and MetaContentTagCount search the tag stack with this predicate to pick the
    /// block element whose counters are raised.
    /// </summary>
    public static bool BlockContainer( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        // Block Container..
        case TagID.article:
        case TagID.body:
        case TagID.div:
        case TagID.footer:
        case TagID.header:
        case TagID.main:
        case TagID.section:
          {
            return true;
          }
      }

      return false;
    }

    /// <summary>
    /// Elements of this set also pass BlockContainerProcess.
    /// </summary>
    public static bool BlockContaminator( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        // Block Contaminator..
        case TagID.button:
        case TagID.form:
        case TagID.noframes:
        case TagID.noscript:
          {
            return true;
          }
      }

      return false;
    }

    /// <summary>
    /// Accepts exactly the union of the BlockContainer and BlockContaminator sets; a tag added to
    /// either of those must be added here too or the lists drift apart.
    /// </summary>
    public static bool BlockContainerProcess( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        case TagID.article:
        case TagID.body:
        case TagID.div:
        case TagID.footer:
        case TagID.header:
        case TagID.main:
        case TagID.section:
        case TagID.button:
        case TagID.form:
        case TagID.noframes:
        case TagID.noscript:
          {
            return true;
          }
        default:
          {
            return false;
          }
      }
    }

    /// <summary>
    /// MetaContentSize adds text size to these elements but never picks them as the block for its
    /// text count.
    /// </summary>
    public static bool StructureContainer( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        case TagID.dl:
        case TagID.figure:
        case TagID.ol:
        case TagID.ul:
        case TagID.table:
          {
            return true;
          }
      }

      return false;
    }

    /// <summary>
    /// MetaContentSize counts a text block only if one of these and a block container are both on
    /// the stack in the order it checks, or if the top element is a div.
    /// </summary>
    public static bool TextContainer( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        case TagID.blockquote:
        case TagID.code:
        case TagID.figcaption:
        case TagID.h1:
        case TagID.h2:
        case TagID.h3:
        case TagID.h4:
        case TagID.h5:
        case TagID.h6:
        case TagID.kbd:
        case TagID.li:
        case TagID.p:
        case TagID.pre:
        case TagID.samp:
        case TagID.td:
          {
            return true;
          }
      }

      return false;
    }

    /// <summary>
    /// Headings, li, p and td are left out of this subset. MetaContentTagCount tests h1 and h2
    /// earlier in its switch, so they are counted as headers and never as specific.
    /// </summary>
    public static bool TextContainerSpecific( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        case TagID.blockquote:
        case TagID.code:
        case TagID.figcaption:
        case TagID.kbd:
        case TagID.pre:
        case TagID.samp:
          {
            return true;
          }
      }

      return false;
    }

    /// <summary>
    /// Any of these anywhere on the stack makes MetaContentSize ignore the text, so link text adds
    /// nothing to content size.
    /// </summary>
    public static bool TextContaminator( HTMLElement htmlElement )
    {
      switch( htmlElement.NameID )
      {
        case TagID.a:
        case TagID.script:
        case TagID.style:
          {
            return true;
          }
      }

      return false;
    }

    /// <summary>
    /// Returns false for null instead of dereferencing it.
    /// </summary>
    public static bool MediaElement( HTMLElement htmlElement )
    {
      if( htmlElement == null )
      {
        return false;
      }

      switch( htmlElement.NameID )
      {
        case TagID.img:
        case TagID.video:
          {
            return true;
          }
      }

      return false;
    }

    /// <summary>
    /// Returns false for null. The case groups that return true could be merged; they are split by
    /// kind of tag only. Tags that are not listed return false.
    /// </summary>
    public static bool ContentElement( HTMLElementOpen elementOpen )
    {
      if( elementOpen == null )
      {
        return false;
      }

      switch( elementOpen.NameID )
      {
        case TagID.@base:
          {
            return true;
          }

        case TagID.article:
        case TagID.code:
        case TagID.kbd:
        case TagID.pre:
        case TagID.samp:
          {
            return true;
          }
        case TagID.h1:
        case TagID.h2:
        case TagID.h3:
        case TagID.h4:
        case TagID.h5:
        case TagID.h6:
        case TagID.p:
          {
            return true;
          }
        case TagID.blockquote:
        case TagID.cite:
        case TagID.figcaption:
        case TagID.figure:
        case TagID.q:
          {
            return true;
          }
        case TagID.table:
        case TagID.td:
        case TagID.th:
        case TagID.tr:
          {
            return true;
          }
        case TagID.dd:
        case TagID.dl:
        case TagID.dt:
        case TagID.li:
        case TagID.ol:
        case TagID.ul:
          {
            return true;
          }
        case TagID.b:
        case TagID.big:
        case TagID.del:
        case TagID.em:
        case TagID.i:
        case TagID.ins:
        case TagID.s:
        case TagID.small:
        case TagID.strike:
        case TagID.strong:
        case TagID.u:
          {
            return true;
          }
        case TagID.font:
          {
            // A font tag counts only when it carries a color or a size parameter with a value.
            return elementOpen.ParsedParameters.HasAnyValue( new string[] { "color", "size" } );
          }
        case TagID.img:
        case TagID.video:
          {
            // An img or video tag with no src value, such as an img with only an alt, returns
            // false.
            return elementOpen.ParsedParameters.HasValue( "src" );
          }
        case TagID.a:
        case TagID.br:
        case TagID.hr:
          {
            return true;
          }
      }

      return false;
    }

    #endregion Methods
  }
}
