namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// How the inline editor takes the cell's text: replacing it, appending to it, inserting at the start,
    /// or starting from typed text.
    /// </summary>
    public enum EditStartMode
    {
        Overwrite,
        Append,
        Insert,
        TextType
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
