/*
 * Serialises leaf nodes that have no child tags: XML processing instructions, directives, comments
 * and plain text. The constructors pass the structure kind, an optional name and the content to
 * the base class. Clone goes through a private copy constructor. AppendMarkUp picks delimiters
 * from Structure and writes into the caller's shared StringBuilder.
 */
using WelmeLio.Core.WEB.Markup.ML.Elements;
using System.Text;

namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    public class HTMLElementText : HTMLElement
    {
        /// <summary>
        /// Defaults the structure to plain text.
        /// </summary>
        public HTMLElementText(string strContent) : base(StructureType.Text, strContent)
        { }

        public HTMLElementText(StructureType structTag, string strContent) : base(structTag, strContent)
        { }

        /// <summary>
        /// Of the structure kinds handled below, only Xml writes the name out.
        /// </summary>
        internal HTMLElementText(StructureType structTag, string strName, string strContent) : base(structTag, strName, strContent)
        {

        }

        private HTMLElementText(HTMLElementText elementCopy) : base(elementCopy)
        {
        }

        //-------------------------------------------------------------------------------------------
        public override HTMLElement Clone()
        {
            return new HTMLElementText(this);
        }

        //-------------------------------------------------------------------------------------------
        protected override void AppendMarkUp(StringBuilder stringBuilder)
        {
            // Any structure value not listed below appends nothing.
            switch (Structure)
            {
                case StructureType.Xml:
                    stringBuilder.Append("<?");
                    stringBuilder.Append(this.Name);
                    // With name "xml" and content "version=1.0" this gives <?xml version=1.0?>;
                    // with empty content it gives <?xml?>, with no trailing space.
                    if (!string.IsNullOrEmpty(Content))
                    {
                        stringBuilder.Append(" ");
                        stringBuilder.Append(Content);
                    }
                    stringBuilder.Append("?>");
                    break;

                case StructureType.Directive:
                    stringBuilder.Append("<!");
                    stringBuilder.Append(Content);
                    stringBuilder.Append(">");
                    break;

                case StructureType.Comment:
                    stringBuilder.Append("<!--");
                    stringBuilder.Append(Content);
                    stringBuilder.Append("-->");
                    break;

                case StructureType.Text:
                    // Content is appended exactly as stored, with no escaping of characters.
                    stringBuilder.Append(Content);
                    break;
            }
        }
    }
}
