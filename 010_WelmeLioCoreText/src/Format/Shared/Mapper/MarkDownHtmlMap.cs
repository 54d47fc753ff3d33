using System;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;
using Markup = WelmeLio.Core.WEB.Markup.ML;

namespace WelmeLio.Core.Text.Format.Shared.Mapper;

// ##### HTML element factories

public static class MarkDownHtmlMap
{
    // Emit an opening tag as a destination element for rendering a mark down token.
    public static HTMLElementOpen Open(TagID tag) => new HTMLElementOpen(tag);

    // Emit a closing tag as a destination element for rendering a mark down token.
    public static HTMLElementClose Close(TagID tag) => new HTMLElementClose(tag);

    // Emit an open tag constructed as a self-closed tag.
    public static HTMLElementOpen Single(TagID tag) =>
        new HTMLElementOpen(Markup.Elements.StructureType.TagSingle, tag);

    // Emit a text element with its content escaped for safe HTML rendering (as the
    // minimal, text-safe encoding).
    public static HTMLElementText Text(string content) =>
        new HTMLElementText(HTMLText.HtmlEncodeMin(content));

    // Construct a link (<a href title>) opening tag.
    public static HTMLElementOpen Link(string destination, string title)
    {
        HTMLElementOpen tag = new HTMLElementOpen(TagID.a);
        tag.ParsedParameters["href"] = EncodeAttribute(destination);
        if (string.IsNullOrEmpty(title) == false)
            tag.ParsedParameters["title"] = EncodeAttribute(title);
        return tag;
    }

    // Construct an image (<img src alt title />) self-closed tag.
    public static HTMLElementOpen Image(string destination, string alt, string title)
    {
        HTMLElementOpen tag = new HTMLElementOpen(Markup.Elements.StructureType.TagSingle, TagID.img);
        tag.ParsedParameters["src"] = EncodeAttribute(destination);
        // alt is always set, even when empty, while title is only added when it is not empty.
        tag.ParsedParameters["alt"] = EncodeAttribute(alt);
        if (string.IsNullOrEmpty(title) == false)
            tag.ParsedParameters["title"] = EncodeAttribute(title);
        return tag;
    }

    // Construct a code (<code class="language-..">) opening tag.
    public static HTMLElementOpen Code(string language)
    {
        HTMLElementOpen tag = new HTMLElementOpen(TagID.code);
        if (string.IsNullOrEmpty(language) == false)
            tag.ParsedParameters["class"] = "language-" + EncodeAttribute(language);
        return tag;
    }

    // Construct a table cell (<th> or <td>) opening tag with optional alignment.
    public static HTMLElementOpen Cell(bool header, string align)
    {
        HTMLElementOpen tag = new HTMLElementOpen(header ? TagID.th : TagID.td);
        if (string.IsNullOrEmpty(align) == false)
            tag.ParsedParameters["align"] = align;
        return tag;
    }

    // Resolve a heading level (1-6) to its <h1..h6> tag id.
    public static TagID Heading(string level)
    {
        switch (level)
        {
            case "1":
                return TagID.h1;
            case "2":
                return TagID.h2;
            case "3":
                return TagID.h3;
            case "4":
                return TagID.h4;
            case "5":
                return TagID.h5;
            case "6":
                return TagID.h6;
            // Any value outside "1" to "6", including null, falls back to h1.
            default:
                return TagID.h1;
        }
    }

    // Resolve a bulleted ("ol"/otherwise "ul") list to its list tag id.
    public static TagID List(string name) =>
        string.Equals(name, "ol", StringComparison.Ordinal) ? TagID.ol : TagID.ul;

    // Construct a disabled checkbox (<input type="checkbox" disabled checked?>) tag.
    public static HTMLElementOpen CheckBox(bool done)
    {
        // The checkbox is always disabled, so the rendered task state cannot be changed by the
        // reader.
        HTMLElementOpen tag = Single(TagID.input);
        tag.ParsedParameters["type"] = "checkbox";
        tag.ParsedParameters["disabled"] = "disabled";
        if (done)
            tag.ParsedParameters["checked"] = "checked";
        return tag;
    }

    // Escape a value for use inside a double-quoted HTML attribute.
    private static string EncodeAttribute(string value)
    {
        string encoded = HTMLText.HtmlEncodeMin(value);
        // HtmlEncodeMin is applied first, and any double quote left is then replaced so it cannot
        // end a double-quoted attribute value.
        return encoded.IndexOf('"') < 0 ? encoded : encoded.Replace("\"", "&quot;");
    }
}
