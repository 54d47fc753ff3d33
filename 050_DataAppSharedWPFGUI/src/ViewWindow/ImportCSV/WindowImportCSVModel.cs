using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataApp.Shared.WPFGUI.ViewWindow.ImportCSV
{
    /// <summary>
    /// Imports a delimited text file as a new document.
    /// </summary>
    public class WindowImportCSVModel : BaseWindowViewModel
    {
    }
}
