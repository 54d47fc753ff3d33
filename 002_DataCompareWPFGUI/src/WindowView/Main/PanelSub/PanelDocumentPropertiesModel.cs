using DataCompare.Engine.Document;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSub
{
    /// <summary>
    /// Shows the file, state and rows of the current document of the current compare page.
    /// </summary>
    public class PanelDocumentPropertiesModel : BaseComponentViewModel, ISubPanel
    {
        private readonly IPageContainer _pageContainer;

        public PanelDocumentPropertiesModel(IPageContainer pageContainer)
            : base(pageContainer)
        {
            _pageContainer = pageContainer;
        }

        public DataDocument Document => _pageContainer?.CompareCurrent?.DocumentCurrent?.DataDocument;

        public string FileName => Document?.FileName;

        public string StorageStatus => Document?.StorageStatus.ToString();

        public int RowCount => Document?.MainView?.DataView?.Rows.Count ?? 0;

        public int ColumnCount => Document?.MainView?.DataView?.Columns.Count ?? 0;

        public bool ReadOnly => Document?.ReadOnly == true;
    }
}
