/*
 * Stateless XML parser. It creates the same element classes as XMLParser for each structure type,
 * but keeps no tag stack, so close tags are never linked to an open tag. Its pre- and
 * post-processing hooks change nothing. That leaves it free of per-run state, unlike the
 * stack-keeping parsers.
 */
using WelmeLio.Core.Text.Format.Markup.Elements;
using WelmeLio.Core.Text.Format.Markup.Parser;
using WelmeLio.Core.Text.Format.XML.Elements;

namespace WelmeLio.Core.Text.Format.XML.Parsing {
    public class XMLParserInline : MarkUpParser<XMLElement> {
        #region Constructor

        public XMLParserInline() {
        }
        #endregion
        #region Overrides
        protected override XMLElement  CreateElement (StructureType structTag, string strName, string strContent) {
            switch (structTag) {
                case StructureType.TagOpen:
                case StructureType.TagSingle:
                    return new XMLElementOpen(structTag, strName, strContent);
                case StructureType.TagClose:
                    // No stack lookup here, so OpenTag stays unset on every close element this
                    // parser creates.
                    return new XMLElementClose(structTag, strName, strContent);
                case StructureType.Xml:
                case StructureType.Directive:
                    return new XMLElementText(structTag, strName, strContent);
                default: {
                        return new XMLElementText(structTag, strContent);
                    }
            }
        }
        protected override void PreProcessElement(XMLElement elementProcess) {
        }
        /// <summary>
        /// Both cases only break, so handling an element never changes parser state.
        /// </summary>
        protected override void PostProcessElement(XMLElement elementProcess) {
            switch (elementProcess) {
                case XMLElementOpen elementOpen:
                    break;
                case XMLElementClose elementClose:
                    break;
            }
        }
        #endregion
    }
}
