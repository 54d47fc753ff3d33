namespace WelmeLio.Core.WPFGUI.TextEditor.CodeEditor.Constant
{
    /// <summary>
    /// How a marked text range is drawn.
    /// </summary>
    public enum TextMarkerKind
    {
        Spelling
    }
}
