namespace WelmeLio.Core.Text.Format.MarkDown.Constant;

/// <summary>
/// Key names for parameters on Markdown nodes; renaming one breaks every reader and writer of that
/// key.
/// </summary>
public static class MarkDownParameter
{
    // core link/image
    public const string Href = "href";
    public const string Src = "src";
    public const string Title = "title";

    /// <summary>
    /// Link text, or label of a reference-style link.
    /// </summary>
    public const string Label = "label";

    // alt text for images (standard markdown includes source)
    public const string Alt = "alt";

    // generic text buckets (leaf/container)
    public const string Text = "text";

    // html block (raw from source; html payload lives in node content / text)
    public const string Info = "info";

    // table cell alignment: "Left" | "Center" | "Right"
    public const string Align = "align";

    // task list item state: "True" | "False"
    public const string Check = "check";

    /// <summary>
    /// List marker taken from the source.
    /// </summary>
    public const string Marker = "marker";

    // ref-style link/image ([label]: url "title")
    public const string Name = "name";

    /// <summary>
    /// Destination for a reference-style link.
    /// </summary>
    public const string Target = "target";

    // emphasis markup shape, eg "***"
    public const string Markup = "markup";

    /// <summary>
    /// Marks a node as block level rather than inline.
    /// </summary>
    public const string Block = "block";
}
