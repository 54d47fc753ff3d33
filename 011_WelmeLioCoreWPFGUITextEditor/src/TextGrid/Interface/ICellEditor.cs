namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// How the inline editor takes the cell's text: replacing it (Overwrite, which the editor names
    /// Insert: all selected, so typing replaces it) or appending to it (Append, which the editor names
    /// TextType: the caret after the text).
    /// </summary>
    public enum EditStartMode
    {
        Overwrite,
        Append,
        Insert = Overwrite,
        TextType = Append
    }

    /// <summary>
    /// The inline editor the grid opens over a cell or column header.
    /// </summary>
    public interface ICellEditor
    {
        string Value { get; set; }

        void StartEdit(string value, EditStartMode startMode);
    }
}
