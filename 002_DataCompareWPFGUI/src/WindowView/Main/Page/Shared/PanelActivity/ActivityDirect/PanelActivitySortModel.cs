/*
 * Keeps a sort-column editor in step with the current document and applies its choice as a row
 * sort. Refresh copies the view's columns and existing row sort into the editor at construction
 * and whenever the document changes or loads. The update command builds a new sort from the editor
 * each time it is queried or run, and hands it to the page as a direct sort action.
 */
using System.Linq;
using System.Windows.Input;
using DataCompare.Engine.Actions.Direct.Edit;
using DataCompare.WPFGUI.ViewControl.ColumnSelectSort;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.Shared;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect
{
    /// <summary>
    /// Edits the sort of the current document's rows: the columns to sort by, their text type and
    /// direction.
    /// </summary>
    public class PanelActivitySortModel : BasePanelActivityModel
    {
        private readonly ColumnSelectSortControlModel _sortColumns = new ColumnSelectSortControlModel();
        private RelayCommand _cmdUpdateAll;
        private RelayCommand _cmdRefresh;

        public PanelActivitySortModel(IPageCompare documentPage)
            : base(documentPage)
        {
            // Fills the editor straight away so the panel shows the document's current sort before
            // any document event fires.
            Refresh();
        }

        public override bool ShowClose => true;

        public override string Title => "Sort";

        public override ActivityPanelType PanelType => ActivityPanelType.Sort;

        public override int MinuminHeight => 180;

        /// <summary>
        /// The columns to sort by, with their text type and direction.
        /// </summary>
        public ColumnSelectSortControlModel SortColumns => _sortColumns;

        /// <summary>
        /// Sorts the document by the chosen columns.
        /// </summary>
        public override ICommand CommandUpdateAll => _cmdUpdateAll ??= new RelayCommand(ActionApply, CanApply);

        public override ICommand CommandRefresh => _cmdRefresh ??= new RelayCommand(objParam => Refresh());

        protected override void OnDocumentChanged() => Refresh();

        protected override void OnDocumentLoaded() => Refresh();

        private void Refresh()
        {
            var view = DataView;
            // SetFrom is skipped when there is no view, since there is no sort to copy.
            _sortColumns.SourceColumns = view?.Columns;
            if (view != null)
                _sortColumns.SetFrom(view.Rows.Sort);
        }

        private RowSortEditable CreateSort()
        {
            // Starts from an empty sort and adds the editor's entries in list order, so the first
            // listed column is the first one added.
            var rowSort = new RowSortEditable(RowSort.Empty);
            foreach (var item in _sortColumns.ViewColumnsSort.Select(entry => entry.Model))
            {
                rowSort.AddBottom(item.SortColumn, item.SortType, item.Direction);
            }

            var region = DocumentPanel?.DataDocument?.DocumentRegion;
            // When the document has a region, its name goes on the sort; otherwise the sort keeps
            // the name it was created with.
            if (region != null)
                rowSort.SortRegionName = region.Name;
            return rowSort;
        }

        private bool CanApply(object objParam)
        {
            // Builds a fresh sort on each query, so the check uses the editor's current entries;
            // with no page the command is disabled.
            return DocumentPage != null && CmdActionRowSortDirect.CanExecute(DocumentPage.ActionContext, CreateSort());
        }

        private void ActionApply(object objParam)
        {
            // Builds its own sort again rather than reusing the one checked in CanApply, so it
            // reflects the editor at the moment of execution.
            DocumentPage.ProcessCommandAction(new CmdActionRowSortDirect(), CreateSort());
        }
    }
}
