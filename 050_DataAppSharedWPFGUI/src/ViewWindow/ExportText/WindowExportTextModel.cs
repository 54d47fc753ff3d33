using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataApp.Shared.WPFGUI.ViewWindow.ExportText
{
    /// <summary>
    /// Exports a document as text.
    /// </summary>
    public class WindowExportTextModel : BaseWindowViewModel
    {
    }
}
