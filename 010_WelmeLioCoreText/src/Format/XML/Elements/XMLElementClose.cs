/*
 * Writes an end tag as `</name>`, taking only the element name and ignoring content. It can keep a
 * link to the open tag it closes. When that link is set, the formatter uses the open tag's ID to
 * find the matching open tag on its stack, instead of matching by name.
 */
using System.Text;
using WelmeLio.Core.Text.Format.Markup.Elements;

namespace WelmeLio.Core.Text.Format.XML.Elements
{
    public class XMLElementClose : XMLElement
    {
        #region Fields

        private XMLElementOpen? _elementOpen;

        #endregion

        #region Constructors

        internal XMLElementClose(StructureType structTag, string tagID) : this(structTag, tagID, string.Empty)
        {
        }
        internal XMLElementClose(StructureType structTag, string tagID, string strName) : base(structTag, tagID, string.Empty)
        {
        }
        /// <summary>
        /// Sets the link after chaining, so OpenTag holds the open tag it closes.
        /// XMLElementOpen.CreateClose builds end tags this way.
        /// </summary>
        internal XMLElementClose(StructureType structTag, string tagID, XMLElementOpen elementOpen) : this(structTag, tagID)
        {
            _elementOpen = elementOpen;
        }

        /// <summary>
        /// The base copy keeps the source's ID, and the clone shares the same OpenTag reference
        /// rather than a cloned open tag.
        /// </summary>
        private XMLElementClose(XMLElementClose elementCopy) : base(elementCopy)
        {
            _elementOpen = elementCopy._elementOpen;
        }
        #endregion

        #region Properties

        public XMLElementOpen? OpenTag
        {
            get => _elementOpen;
            internal set => _elementOpen = value;
        }
        #endregion

        #region Public Section

        public override XMLElement Clone()
            => new XMLElementClose(this);

        public bool HasOpenTag() => _elementOpen != null;

        protected override void AppendMarkUp(StringBuilder stringBuilder)
        {
            _ = stringBuilder.Append("</");
            _ = stringBuilder.Append(Name);
            _ = stringBuilder.Append('>');
        }
        #endregion
    }
}
