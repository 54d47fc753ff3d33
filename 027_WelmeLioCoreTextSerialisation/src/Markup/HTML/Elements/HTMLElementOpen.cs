/*
 * An opening or self-contained tag element whose attribute text is held in Content and parsed on
 * demand into a ParameterBag. Markup is rebuilt from NameID and that bag, not copied from Content.
 * CreateClose produces the matching close element linked back to this one.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements
{
    using System.Text;
    using WelmeLio.Core.Text.Serialisation.Markup.Common;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
    using WelmeLio.Core.Text.Serialisation.Markup.ML.Elements;

    public class HTMLElementOpen : HTMLElement
    {
        // ====================================================================================================
        private ParameterBag _elementParams;

        // ====================================================================================================
        public HTMLElementOpen(StructureType structTag,
                               TagID         tagID)
            : base(structTag, tagID, string.Empty, string.Empty)
        {
        }

        // ----------------------------------------------------------------------------------------------------
        internal HTMLElementOpen(StructureType structTag,
                                 TagID         tagID,
                                 string        strName,
                                 string        strContent)
            : base(structTag, tagID, strName, strContent)
        {
        }

        // ====================================================================================================
        #region ACCESSORS

        public ParameterBag ParsedParamters
        {
            get
            {
                // Parsed from Content only once. Later changes to Content do not reach the bag,
                // while edits made to the bag do appear in the markup.
                if (_elementParams == null)
                {
                    _elementParams = new ParameterBag();
                    Extensions.ParameterBagExtensions.SetFromHTMLParams(_elementParams, Content);
                }

                return (_elementParams);
            }
        } 

        // ====================================================================================================
        #endregion
        #region FUNCTIONS

        // ----------------------------------------------------------------------------------------------------
        public HTMLElementClose CreateClose()
        {
            // The close copies NameID and Name and links this element as its open tag, which lets
            // the iterator's PostProcessElement unwind the tag stack.
            return (new HTMLElementClose(StructureType.TagClose, NameID, Name, this));
        }

        // ----------------------------------------------------------------------------------------------------
        protected override void AppendMarkUp(StringBuilder stringBuilder)
        {
            stringBuilder.Append("<");
            stringBuilder.Append(NameID);

            // Attributes are written only when present, and HaveParameters avoids a parse when
            // Content is empty.
            if (HaveParameters())
            {
                stringBuilder.Append(" ");

                Extensions.ParameterBagExtensions.CompileToHTMLParams(ParsedParamters, stringBuilder);
            }

            // Adds the slash for TagSingle elements and for any tag TagFormat reports as having no
            // close. Such a tag is written self-closed even when its Structure is TagOpen.
            if ((Structure == StructureType.TagSingle) ||
                (!TagFormat.HasClose(NameID)))
                stringBuilder.Append("/");

            stringBuilder.Append(">");
        }
        private bool HaveParameters()
        {
            // Before parsing, non-empty Content counts as having parameters. After parsing, only
            // the bag's count matters, so Content that parses to nothing is written with no
            // trailing space.
            if (_elementParams == null)
                return (!string.IsNullOrEmpty(Content));

            return (_elementParams.Count != 0);
        }

        // ====================================================================================================
        #endregion
    }
}
