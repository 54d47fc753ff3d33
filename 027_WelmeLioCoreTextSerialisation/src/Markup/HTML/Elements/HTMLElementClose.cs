/*
 * A closing tag element that may hold a link to the open tag it ends. The iterator checks that
 * link through HasOpenTag to decide whether the close unwinds its tag stack.
 * HTMLElementOpen.CreateClose builds such a linked close, and the markup is written from NameID
 * alone.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements
{
    using System;
    using System.Text;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
    using WelmeLio.Core.Text.Serialisation.Markup.ML.Elements;

    public class HTMLElementClose : HTMLElement
    {
        // ====================================================================================================
        private HTMLElementOpen     _elementOpen;

        // ====================================================================================================
        internal HTMLElementClose(StructureType structTag,
                                  TagID         tagID,
                                  string        strName)
            : base(structTag, tagID, strName, string.Empty)
        {
        }

        // ----------------------------------------------------------------------------------------------------
        internal HTMLElementClose(StructureType structTag,
                                  TagID         tagID,
                                  string        strName,
                                  string        strContent)
            : base(structTag, tagID, strName, strContent)
        {
        }

        // ----------------------------------------------------------------------------------------------------
        internal HTMLElementClose(StructureType   structTag,
                                  TagID           tagID,
                                  string          strName,
                                  HTMLElementOpen elementOpen)
            : base(structTag, tagID, strName, string.Empty)
        {
            // Only this close points at the open element, and the open element gains no reference
            // back.
            _elementOpen = elementOpen;
        }

        // ====================================================================================================
        #region ACCESSORS

        // ----------------------------------------------------------------------------------------------------
        public HTMLElementOpen OpenTag
        {
            get
            {
                return (_elementOpen);
            }
            internal set
            {
                _elementOpen = value;
            }
        }

        // ====================================================================================================
        #endregion
        #region FUNCTIONS

        // ----------------------------------------------------------------------------------------------------
        public Boolean HasOpenTag()
        {
            // True whenever any open tag is linked. It does not check that Name or NameID match.
            return (_elementOpen != null);
        }

        // ----------------------------------------------------------------------------------------------------
        protected override void AppendMarkUp(StringBuilder stringBuilder)
        {
            // Writes "</", then NameID's text, then ">". Name and Content are ignored, so two
            // closes with the same NameID produce identical markup.
            stringBuilder.Append("</");
            stringBuilder.Append(NameID);
            stringBuilder.Append(">");
        }

        // ====================================================================================================
        #endregion
    }
}
