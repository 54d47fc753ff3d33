/*
 * Represents a start tag or a self-closing tag. Its raw attribute text is stored as Content and is
 * turned into a ParameterBag only when the attributes are first read. Rendering writes `<name`,
 * then the attributes (if any), then `/` for a single tag, then `>`. CreateClose makes the
 * matching end tag, already linked to this open tag.
 */
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.Collections;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Format.Markup.Elements;

namespace WelmeLio.Core.Text.Format.XML.Elements;

public class XMLElementOpen : XMLElement
{
    #region Fields

    private ParameterBag? _elementParams;

    #endregion

    #region Constructors

    public XMLElementOpen(StructureType structTag, string tagID) : base(structTag, tagID, string.Empty)
    {
    }

    internal XMLElementOpen(StructureType structTag, string tagID, string strContent) : base(structTag, tagID, strContent)
    {
    }

    /// <summary>
    /// Builds a new ParameterBag from the source's key/value pairs, so the clone holds its own bag.
    /// If the source never parsed its attributes, the clone stays unparsed too and will parse
    /// Content the first time it is read.
    /// </summary>
    private XMLElementOpen(XMLElementOpen elementCopy) : base(elementCopy)
    {
        if (elementCopy._elementParams != null) {
            _elementParams = new ParameterBag((IEnumerable<KeyValuePair<string, string>>)elementCopy._elementParams);
        }
    }
    #endregion

    #region Public Section

    public ParameterBag ParsedParamters
    {
        get {
            // The bag is parsed from Content once and cached. After that, edits to the bag decide
            // what is rendered, and Content is no longer read here.
            if (_elementParams == null) {
                _elementParams = new ParameterBag();
                _elementParams.SetFromHTMLParams(Content);
            }
            return _elementParams;
        }
    }

    public bool IsSingle => Structure == StructureType.TagSingle;
    /// <summary>
    /// Length of the matching end tag: the name plus 3 characters for `&lt;/` and `&gt;`. For
    /// example, "div" gives 6. A self-closing tag has no end tag, so this is 0.
    /// </summary>
    public int CloseSize => IsSingle ? 0 : Name.Length + 3;
    #endregion Public Section


    public override XMLElement Clone()
        => new XMLElementOpen(this);

    public XMLElementClose CreateClose()
        => new (StructureType.TagClose, Name, this);

    protected override void AppendMarkUp(StringBuilder stringBuilder)
    {
        _ = stringBuilder.Append('<');
        _ = stringBuilder.Append(Name);
        if (HaveParameters()) {
            _ = stringBuilder.Append(' ');
            ParsedParamters.CompileToHTMLParams(stringBuilder);
        }
        if (IsSingle) {
            _ = stringBuilder.Append('/');
        }
        _ = stringBuilder.Append('>');
    }

    private bool HaveParameters()
    {
        // Checks the raw Content while the bag is unparsed, so rendering does not force a parse.
        // Once parsed, the bag's count decides instead.
        return (_elementParams == null) ? !string.IsNullOrEmpty(Content) : _elementParams.Count != 0;
    }
}
