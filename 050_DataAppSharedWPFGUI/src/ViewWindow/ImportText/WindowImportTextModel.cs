using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataApp.Shared.WPFGUI.ViewWindow.ImportText
{
    /// <summary>
    /// Imports plain text as a new document.
    /// </summary>
    public class WindowImportTextModel : BaseWindowViewModel
    {
    }
}
