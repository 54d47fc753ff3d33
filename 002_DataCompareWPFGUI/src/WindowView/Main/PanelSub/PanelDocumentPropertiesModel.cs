using System.ComponentModel;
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
            if (_pageContainer is INotifyPropertyChanged container)
                container.PropertyChanged += PageContainer_PropertyChanged;
        }

        protected override void DisposeObject()
        {
            if (_pageContainer is INotifyPropertyChanged container)
                container.PropertyChanged -= PageContainer_PropertyChanged;
            base.DisposeObject();
        }

        /// <summary>
        /// The window raises CompareCurrent on each status change (page, side, load, save), so every
        /// value is read again.
        /// </summary>
        private void PageContainer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IPageContainer.CompareCurrent))
                RaisePropertyChanged(string.Empty);
        }

        public DataDocument Document => _pageContainer?.CompareCurrent?.DocumentCurrent?.DataDocument;

        public string FileName => Document?.FileName;

        public string StorageStatus => Document?.StorageStatus.ToString();

        public int RowCount => Document?.MainView?.DataView?.Rows.Count ?? 0;

        public int ColumnCount => Document?.MainView?.DataView?.Columns.Count ?? 0;

        public bool ReadOnly => Document?.ReadOnly == true;
    }
}
