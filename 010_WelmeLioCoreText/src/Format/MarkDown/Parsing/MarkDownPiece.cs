namespace WelmeLio.Core.Text.Format.MarkDown.Parsing;

/// <summary>
/// Inline pattern match: source range + hard-break flag
/// </summary>
internal struct MarkDownPiece
{
    /// <summary>
    /// Start and End are offsets in the Markdown source.
    /// </summary>
    public int Start;
    public int End;

    /// <summary>
    /// Set when a hard line break follows this piece.
    /// </summary>
    public bool HardAfter;
}
