using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataApp.Shared.WPFGUI.ViewWindow.TableViewer
{
    /// <summary>
    /// Shows a table read-only.
    /// </summary>
    public class WindowTableViewerModel : BaseWindowViewModel
    {
    }
}
