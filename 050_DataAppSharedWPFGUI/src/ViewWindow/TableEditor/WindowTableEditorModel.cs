using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataApp.Shared.WPFGUI.ViewWindow.TableEditor
{
    /// <summary>
    /// Edits a small table, such as a lookup list.
    /// </summary>
    public class WindowTableEditorModel : BaseWindowViewModel
    {
    }
}
