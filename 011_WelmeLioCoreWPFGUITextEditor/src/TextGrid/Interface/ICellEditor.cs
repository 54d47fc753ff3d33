using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// The inline editor the grid opens over a cell or column header.
    /// </summary>
    public interface ICellEditor
    {
        string Value { get; set; }

        void StartEdit(string value, EditStartMode startMode);
    }
}
