using System.Text;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.Markup.Elements;

namespace WelmeLio.Core.Text.Format.XML.Elements;

/// <summary>
/// Base for parsed XML pieces; each carries an ID that lets a close tag be paired with its open
/// tag.
/// </summary>
public abstract class XMLElement : MarkUpElement, IIdentifiable
{
    #region Fields

    private readonly ulong _ulngID;

    #endregion

    #region Constructors
    /// <param name="structTag"><see cref="StructureType"/> of the element to create</param>
    protected XMLElement(StructureType structTag, string strContent) : base(structTag, strContent)
    {
        // Each new element draws a fresh ID from one counter shared by all element types.
        _ulngID = NextID();
    }
    /// <param name="structTag"><see cref="StructureType"/> of the element to create</param>
    protected XMLElement(StructureType structTag, string strName, string strContent) : base(structTag, strName, strContent)
    {
        _ulngID = NextID();
    }

    protected XMLElement(XMLElement elementCopy) : base(elementCopy)
    {
        // A copy keeps the source's ID, so a clone still matches the original when close tags are
        // paired.
        _ulngID = elementCopy._ulngID;
    }
    #endregion

    #region Properties

    public ulong ID => _ulngID;

    #endregion

    #region Public Virtual Section

    public override string ToString()
        => ToMarkUp();

    public string ToMarkUp()
    {
        StringBuilder stringBuilder = new();
        AppendMarkUp(stringBuilder);
        return stringBuilder.ToString();
    }

    #endregion Public Virtual Section

    #region Static
    /// <summary>
    /// Create unique ID for a Document element
    /// </summary>
    /// <returns>Returns a reasonably unique ID</returns>
    /// <remarks>IDs are incremental but are not guaranteeed to be sequential for any depenedents upon the order</remarks>
    internal static ulong NextID()
    {
        // The lock keeps the post-increment atomic when elements are built on several threads.
        lock (typeof(XMLElement)) {
            return s_ulngIDNext++;
        }
    }
    private static ulong s_ulngIDNext;
    #endregion

    #region Abstract / Virtual Section

    public abstract XMLElement Clone();
    protected abstract void AppendMarkUp(StringBuilder stringBuilder);
    #endregion Abstract / Virtual Section

}
