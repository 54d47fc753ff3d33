/*
 * Builds the column pairing for a comparison and starts it on the page. The column map is given
 * the left and right documents' column lists when the panel is built. It gets them again when the
 * page reports a document loaded or changed, and when the refresh command runs. The compare
 * command is enabled only when the page exists, is idle and has a view on both sides. It then
 * builds the pair list (key pairs first when any key exists), picks a region, and passes both with
 * the match-case and ignore-symbols flags to StartDocumentCompare.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using DataCompare.WPFGUI.ViewControl.ColumnSelectMap;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.Shared;
using WelmeLio.Core.MVVM.Helper;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed
{
    /// <summary>
    /// Pairs the columns of the left and right documents and starts the comparison with that map.
    /// </summary>
    public class PanelActivityMapModel : BasePanelActivityModel
    {
        /// <summary>
        /// Created once with the panel; RefreshColumns only reassigns its two column sources and
        /// never replaces the control model itself.
        /// </summary>
        private readonly ColumnSelectMapControlModel _columnMap = new ColumnSelectMapControlModel();
        private RelayCommand _cmdUpdateAll;
        private RelayCommand _cmdRefresh;
        private bool _matchCase;
        private bool _ignoreSymbols;

        public PanelActivityMapModel(IPageCompare documentPage)
            : base(documentPage)
        {
            // Runs at construction so the map has columns at once when documents were already
            // loaded before the panel existed.
            RefreshColumns();
        }

        public override bool ShowClose => false;

        public override string Title => "Compare";

        public override ActivityPanelType PanelType => ActivityPanelType.Map;

        /// <summary>
        /// The pairs of left and right columns the comparison uses (Auto Map fills it by name or
        /// position).
        /// </summary>
        public ColumnSelectMapControlModel ColumnMap => _columnMap;

        public bool MatchCase
        {
            get => _matchCase;
            set => SetAndNotify(ref _matchCase, value);
        }

        public bool IgnoreSymbols
        {
            get => _ignoreSymbols;
            set => SetAndNotify(ref _ignoreSymbols, value);
        }

        /// <summary>
        /// Compares the documents with the mapped columns, keyed when any map is a key.
        /// </summary>
        public override ICommand CommandUpdateAll => _cmdUpdateAll ??= new RelayCommand(ActionCompare, CanCompare);

        public override ICommand CommandRefresh => _cmdRefresh ??= new RelayCommand(objParam => RefreshColumns());

        protected override void OnDocumentLoaded()
        {
            RefreshColumns();
        }

        protected override void OnDocumentChanged()
        {
            RefreshColumns();
        }

        private void RefreshColumns()
        {
            // Any missing link in the chain (no page, no document on that side, no view) assigns
            // null to that side.
            _columnMap.SourceColumnsLeft = DocumentPage?.DocumentLeft?.DocumentView?.DataView?.Columns;
            _columnMap.SourceColumnsRight = DocumentPage?.DocumentRight?.DocumentView?.DataView?.Columns;
        }

        private bool CanCompare(object objParam)
        {
            return DocumentPage != null && !DocumentPage.IsProcessing
                && DocumentPage.DocumentLeft?.DocumentView != null && DocumentPage.DocumentRight?.DocumentView != null;
        }

        private void ActionCompare(object objParam)
        {
            // With a key, the key map comes first, followed by only those CreateMap pairs not
            // marked as key, so a key pair is not sent again after the key map. Without any key,
            // the plain map is used in its own order.
            var map = _columnMap.HaveKey() ? _columnMap.CreateKeyMap().Concat(_columnMap.CreateMap().Where(m => m.IsKey != true)) : _columnMap.CreateMap();
            // Only the left document's region is used; the current culture applies when the left
            // side has no data document.
            CultureInfo region = DocumentPage.DocumentLeft.DataDocument?.DocumentRegion ?? CultureInfo.CurrentCulture;

            // ToArray evaluates the lazy Concat once before the map is handed to the page.
            DocumentPage.StartDocumentCompare(map.ToArray(), region, _matchCase, _ignoreSymbols);
        }
    }
}
