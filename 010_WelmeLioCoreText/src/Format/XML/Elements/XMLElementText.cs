/*
 * Holds every node that is not a tag: plain text, comments, directives and `<?…?>` instructions.
 * The Structure value set at construction picks how the node renders. Clone keeps the same ID and
 * structure.
 */
using System.Text;
using WelmeLio.Core.Text.Format.Markup.Elements;

namespace WelmeLio.Core.Text.Format.XML.Elements;

public class XMLElementText : XMLElement
{
    #region Constructors

    /// <summary>
    /// With no structure given, the node is plain text and renders as its content unchanged.
    /// </summary>
    internal XMLElementText(string strContent) : base(StructureType.Text, strContent)
    {
    }

    internal XMLElementText(StructureType structTag, string strContent) : base(structTag, strContent)
    {
    }

    internal XMLElementText(StructureType structTag, string strName, string strContent) : base(structTag, strName, strContent)
    {
    }

    private XMLElementText(XMLElementText elementCopy) : base(elementCopy)
    {
    }
    #endregion

    public override XMLElement Clone()
        => new XMLElementText(this);

    protected override void AppendMarkUp(StringBuilder stringBuilder)
    {
        switch (Structure) {
            // A name and content render as `<?name content?>`. For example, name "xml" with
            // content `version="1.0"` gives `<?xml version="1.0"?>`. With empty content, no space
            // is written: `<?name?>`.
            case StructureType.Xml:
                _ = stringBuilder.Append("<?");
                _ = stringBuilder.Append(Name);
                if (!string.IsNullOrEmpty(Content)) {
                    _ = stringBuilder.Append(' ');
                    _ = stringBuilder.Append(Content);
                }
                _ = stringBuilder.Append("?>");
                break;
            // Content is written between `<!` and `>` as is, and Name is not used.
            case StructureType.Directive:
                _ = stringBuilder.Append("<!");
                _ = stringBuilder.Append(Content);
                _ = stringBuilder.Append('>');
                break;
            case StructureType.Comment:
                _ = stringBuilder.Append("<!--");
                _ = stringBuilder.Append(Content);
                _ = stringBuilder.Append("-->");
                break;
            case StructureType.Text:
                _ = stringBuilder.Append(Content);
                break;
            // Any other structure type renders nothing.
            default:
                break;
        }
    }
}
