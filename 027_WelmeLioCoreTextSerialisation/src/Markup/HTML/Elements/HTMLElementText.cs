namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements
{
    using System.Text;
    using ML.Elements;

    /// <summary>
    /// Writes one text-like node: plain text, an XML processing instruction, a directive such as a
    /// doctype, or a comment, each wrapped in its own markers.
    /// </summary>
    public class HTMLElementText : HTMLElement
    {
        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="HTMLElementText" /> class.
        /// </summary>
        /// <param name="structTag"> The struct tag. </param>
        /// <param name="strContent"> Content of the STR. </param>
        internal HTMLElementText(StructureType structTag, string strContent)
            : base(structTag, strContent)
        {
            // Intentionally left blank
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="HTMLElementText" /> class.
        /// </summary>
        /// <param name="structTag"> The struct tag. </param>
        /// <param name="strName"> Name of the STR. </param>
        /// <param name="strContent"> Content of the STR. </param>
        internal HTMLElementText(StructureType structTag, string strName, string strContent)
            : base(structTag, strName, strContent)
        {
            // Intentionally left blank
        }

        #endregion

        #region Methods

        /// <summary>
        ///   Appends the mark up.
        /// </summary>
        /// <param name="stringBuilder"> The string builder. </param>
        protected override void AppendMarkUp(StringBuilder stringBuilder)
        {
            // Any structure type not listed here appends nothing, so the node produces no output.
            switch (Structure)
            {
                case StructureType.Text:
                    // Text is appended as it is, with no escaping of markup characters.
                    stringBuilder.Append(Content);
                    break;

                case StructureType.Xml:
                    stringBuilder.Append("<?");
                    stringBuilder.Append(Name);
                    // The separating space is written only when there is content, so an empty or
                    // null content gives "<?name?>" rather than "<?name ?>".
                    if (!string.IsNullOrEmpty(Content))
                    {
                        stringBuilder.Append(" ");
                        stringBuilder.Append(Content);
                    }
                    stringBuilder.Append("?>");
                    break;

                case StructureType.Directive:
                    stringBuilder.Append("<!");
                    stringBuilder.Append(Name);
                    // Same rule as for processing instructions: "<!DOCTYPE html>" with content
                    // "html", "<!name>" with none.
                    if (!string.IsNullOrEmpty(Content))
                    {
                        stringBuilder.Append(" ");
                        stringBuilder.Append(Content);
                    }
                    stringBuilder.Append(">");
                    break;

                case StructureType.Comment:
                    stringBuilder.Append("<!--");
                    // Content goes between the markers unchanged; a null content gives "<!---->".
                    stringBuilder.Append(Content);
                    stringBuilder.Append("-->");
                    break;
            }
        }

        #endregion
    }
}
