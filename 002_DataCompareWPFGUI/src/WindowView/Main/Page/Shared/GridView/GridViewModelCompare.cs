/*
 * Grid model for one side of a document comparison. The left flag picks which view and column list
 * of a DocumentCompare are shown, while both sides use the same compared row list. Each cell shows
 * this side's value and is colored by comparing it with the other side's mapped value. Column, row
 * and cell colors come from the app's visual service or a default scheme. Edit and command
 * overrides do nothing. Column-width and top-row changes are forwarded to an optional
 * GridViewSync, and attach and detach notify the assigned panel.
 */
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Document.Compare.Extensions;
using DataCompare.WPFGUI.Model;
using DataCompare.WPFGUI.Services;
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Constant;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Shared;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Effects;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Sync;
using System.Windows.Media;
using TextStoreConstant = WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView
{
    public class GridViewModelCompare : TextGridModelSimple
    {
        #region Fields

        /// <summary>
        /// Panel notified when a view attaches or detaches; ResetView clears it.
        /// </summary>
        IDocumentPanelData _gridView;
        readonly DocumentCompare _documentCompare;
        /// <summary>
        /// True for the left side. It decides which view and columns are used, which side's value
        /// is shown, and whether a one-sided row counts as extra or missing.
        /// </summary>
        readonly bool _left;
        readonly View _compareView;
        readonly ColumnCompareCollection _compareColumns;
        readonly RowCompareCollection _compareRows;
        /// <summary>
        /// Per-position columns resolved for this side by LookupColumns and refreshed by
        /// RefreshLayout. Entries can be null, which both header and cell presentation check.
        /// </summary>
        Column[] _columnsUse;
        readonly GridCompareHighlight _gridCompareHighlight;
        readonly GridSchemeHighlight _gridSchemeHighlight;
        GridViewSync _gridViewWidthSync;
        #endregion // Fields

        #region Constructor

        public GridViewModelCompare(DocumentCompare documentCompare, bool left)
        {
            DataCompareAppVisualService dataCompareAppVisualService = ApplicationInstance.Current.Services.Locate<IAppVisualService>() as DataCompareAppVisualService;

            _gridCompareHighlight = dataCompareAppVisualService?.CompareHighlight ?? GridCompareHighlight.CreateSchema();
            _gridSchemeHighlight = dataCompareAppVisualService?.SchemeHighlight ?? GridSchemeHighlight.CreateSchema();

            ColumnHeaderEffects.Add(new MultiLineEffectColumn(_gridSchemeHighlight.MultilineTextColor));

            CellEffects.Add(new MultiLineEffectCell(_gridSchemeHighlight.MultilineTextColor));

            _documentCompare = documentCompare;
            _left = left;

            if (_left)
            {
                _compareView = _documentCompare.ViewLeft;
                _compareColumns = _documentCompare.ColumnsLeft;
                // Both sides index the same RowsCompare list, so row i is the same compared pair
                // in the left and right grids.
                _compareRows = _documentCompare.RowsCompare;
            }
            else
            {
                _compareView = _documentCompare.ViewRight;
                _compareColumns = _documentCompare.ColumnsRight;
                _compareRows = _documentCompare.RowsCompare;
            }

            _columnsUse = _documentCompare.LookupColumns(_left);
        }
        #endregion // Constructor


        #region GridView

        public IDocumentPanelData GridView
        {
            get => _gridView;
            set
            {
                if (!Equals(_gridView, value))
                {
                    _gridView = value;
                }
            }
        }
        #endregion // GridView

        #region GridViewWidthSync

        public GridViewSync GridViewWidthSync
        {
            get => _gridViewWidthSync;
            set
            {
                if (!Equals(_gridViewWidthSync, value))
                {
                    _gridViewWidthSync = value;
                }
            }
        }
        #endregion // GridViewWidthSync

        #region DataSource

        public DocumentCompare DataSource => _documentCompare;
        #endregion // DataSource


        #region ColumnCount

        public override int ColumnCount => _compareColumns?.Count ?? 0;
        #endregion // ColumnCount

        #region RowCount

        public override int RowCount => _compareRows?.Count ?? 0;
        #endregion // RowCount


        #region AttachView

        public override void AttachView(ITextGridView view)
        {
            base.AttachView(view);

            // The base attaches the view before the panel is notified; DetachView reverses this so
            // the panel is told before the view detaches.
            _gridView?.OnViewAttached();
        }
        #endregion // AttachView

        #region DetachView

        public override void DetachView(ITextGridView view)
        {
            _gridView?.OnViewDetaching();

            base.DetachView(view);
        }
        #endregion // DetachView

        #region ResetView

        public void ResetView()
        {
            // After this, attach and detach notify no panel until GridView is assigned again.
            ClearAllEffects();

            GridView = null;
        }
        #endregion // ResetView

        #region RefreshLayout

        public void RefreshLayout()
        {
            // Columns are re-resolved before the notifications so the refreshed presentation reads
            // the new mapping.
            _columnsUse = _documentCompare.LookupColumns(_left);

            NotifyAddedRows();

            NotifyRefresh();
        }
        #endregion // RefreshLayout


        #region PresentGridHeader

        public override void PresentGridHeader(CellPresenterGridHeader presenter)
        {
            if (_documentCompare == null)
            {
                return;
            }
        }
        #endregion // PresentGridHeader

        #region PresentColumnHeader

        public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            if (_documentCompare == null)
            {
                return;
            }

            if (_compareColumns.IsIndexInRange(presenter.Column))
            {
                ColumnCompare columnCompare = _compareColumns[presenter.Column];

                // _columnsUse is indexed by the same position as _compareColumns. A null entry
                // skips name, tooltip, alignment and sort image, but the background color is still
                // applied.
                Column column = _columnsUse[presenter.Column];

                if (column != null)
                {
                    presenter.ColumnID = column.ID;
                    presenter.ColumnName = column.Name;
                    presenter.ToolTipText = presenter.ColumnName;
                    presenter.ToolTipVisibility = TooltipVisibilityMode.OnlyWhenTrimmed;

                    if (column.ColumnType != TextStoreConstant.TextType.Text)
                    {
                        presenter.LeftAlign = false;
                    }

                    // Sort arrows reflect this side's view sort.
                    RowSortProperty rowSortProperty = _compareView.Rows.Sort[column];

                    if (rowSortProperty != null)
                    {
                        if (rowSortProperty.Direction == TextStoreConstant.SortDirection.Ascending)
                        {
                            presenter.SortImage = "triangle-up-filled-small";
                        }
                        else if (rowSortProperty.Direction == TextStoreConstant.SortDirection.Descending)
                        {
                            presenter.SortImage = "triangle-down-filled-small";
                        }
                    }
                }

                // Measurement passes stop here, after text and alignment are set and before any
                // color is computed.
                if (CellStateHelper.IsMeasurement(presenter.CellStatus))
                {
                    return;
                }

                presenter.BackgroundColor = GetColumnColor(columnCompare);
            }
        }
        #endregion // PresentColumnHeader

        #region PresentRowHeader

        public override void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            if (_documentCompare == null)
            {
                return;
            }

            if (CellStateHelper.IsMeasurement(presenter.CellStatus))
            {
                if (_compareView.Source.Rows.Count > 0)
                {
                    // Width is based on this side's source row count, not on RowCount, which
                    // counts compared rows. Example: 999 rows and a RowNumberOffset of 1 give
                    // floor(log10(1000)) + 1 = 4 zeros.
                    int requiredChars = System.Math.Max((int)System.Math.Floor(System.Math.Log10(_compareView.Source.Rows.Count + RowNumberOffset)) + 1, 3);

                    presenter.RowName = new string('0', requiredChars);
                }
                else
                {
                    presenter.RowName = new string('0', 3);
                }
                return;
            }


            // Row headers receive only a background color, chosen by whether the compared row
            // exists on both sides.
            if (_compareRows.IsIndexInRange(presenter.Row))
            {
                RowCompare rowCompare = _compareRows[presenter.Row];

                presenter.BackgroundColor = GetRowColor(rowCompare);
            }
        }
        #endregion // PresentRowHeader

        #region PresentCell

        public override void PresentCell(CellPresenterCellText presenter)
        {
            if (_documentCompare == null)
            {
                return;
            }

            int intRow = presenter.Row;
            int intColumn = presenter.Column;

            if (_compareColumns.IsIndexInRange(intColumn) && _compareRows.IsIndexInRange(intRow))
            {
                ColumnCompare columnCompare = _compareColumns[intColumn];
                Column columnUse = _columnsUse[intColumn];
                RowCompare rowCompare = _compareRows[intRow];

                // The value shown comes from this side, while the value compared comes from the
                // other side mapped onto the same row and column. Both feed GetCellColor.
                string valueView = _documentCompare.GetValueView(_left, rowCompare, columnCompare);
                string valueOther = _documentCompare.GetValueMapped(!_left, rowCompare, columnCompare);

                presenter.ColumnID = columnCompare.ColumnViewID;
                presenter.RowID = rowCompare.ResolveID(_left);

                presenter.CellText = valueView;
                presenter.ToolTipText = presenter.CellText;
                presenter.ToolTipVisibility = TooltipVisibilityMode.OnlyWhenTrimmed;

                if ((columnUse != null) && (columnUse.ColumnType != TextStoreConstant.TextType.Text))
                {
                    presenter.LeftAlign = false;
                }

                if (CellStateHelper.IsMeasurement(presenter.CellStatus))
                {
                    return;
                }

                // Measured cells have already returned, so only rendered cells get a comparison
                // color.
                presenter.BackgroundColor = GetCellColor(columnCompare, rowCompare, valueView, valueOther);
            }
        }
        #endregion // PresentCell

        #region Column Edit

        /// <summary>
        /// Begin returns null and Cancel and Commit are empty, for both column and cell edits, so
        /// none of them write to the compared documents.
        /// </summary>
        public override string BeginColumnEdit(ITextGridView view, int column)
        {
            return null;
        }

        public override void CancelColumnEdit(ITextGridView view, int column)
        {
        }

        public override void CommitColumnEdit(ITextGridView view, int column, string value)
        {
        }
        #endregion // Column Edit

        #region Cell Edit

        public override string BeginCellEdit(ITextGridView view, int row, int column)
        {
            return null;
        }

        public override void CancelCellEdit(ITextGridView view, int row, int column)
        {
        }

        public override void CommitCellEdit(ITextGridView view, int row, int column, string value)
        {
        }
        #endregion // Cell Edit

        #region HandleCommand

        /// <summary>
        /// Left empty, so handled keeps whatever value the caller passed in.
        /// </summary>
        public override void HandleCommand(ITextGridView view, CommandAction commandAction, Cell address, object commandParameter, ref bool handled)
        {
        }
        #endregion // HandleCommand
        #region ColumnWidthChanged

        public override void ColumnWidthChanged(int columnIndex, double newColumnWidth)
        {
            // Out-of-range indices are dropped. Valid ones go to the optional sync with this model
            // as the source.
            if (!_compareColumns.IsIndexInRange(columnIndex))
            {
                return;
            }

            _gridViewWidthSync?.SyncColumnWidth(this, columnIndex, newColumnWidth);
        }
        #endregion // ColumnWidthChanged

        #region TopRowVisibleChanged

        public override void TopRowVisibleChanged(int topRow)
        {
            if (!_compareRows.IsIndexInRange(topRow))
            {
                return;
            }

            _gridViewWidthSync?.SyncTopRow(this, topRow);
        }
        #endregion // TopRowVisibleChanged



        #region Compare Color

        /// <summary>
        /// uint.MaxValue in ColumnMappedID marks a column with no counterpart on the other side.
        /// Only such columns get ColumnExtraColor, in either grid.
        /// </summary>
        private Color? GetColumnColor(ColumnCompare columnCompare)
        {
            if (columnCompare.ColumnMappedID != uint.MaxValue)
            {
                return null;
            }

            return _gridCompareHighlight.ColumnExtraColor;
        }

        /// <summary>
        /// ulong.MaxValue marks a side without the row. Example: a row with a left ID but
        /// RowRightID ulong.MaxValue shows RowExtraColor in the left grid and RowMissingColor in
        /// the right grid, and the reverse holds for right-only rows. Rows present on both sides
        /// get no color.
        /// </summary>
        private Color? GetRowColor(RowCompare rowCompare)
        {
            if (rowCompare.RowLeftID != ulong.MaxValue && rowCompare.RowRightID != ulong.MaxValue)
            {
                return null;
            }

            if (rowCompare.RowRightID == ulong.MaxValue)
            {
                return _left ? _gridCompareHighlight.RowExtraColor : _gridCompareHighlight.RowMissingColor;
            }

            if (rowCompare.RowLeftID == ulong.MaxValue)
            {
                return _left ? _gridCompareHighlight.RowMissingColor : _gridCompareHighlight.RowExtraColor;
            }

            return null;
        }

        private Color? GetCellColor(ColumnCompare columnCompare, RowCompare rowCompare, string valueView, string valueOther)
        {
            // Precedence: an unmatched column's color wins, then an unmatched row's color, and
            // only then the value comparison.
            if (columnCompare.ColumnMappedID == uint.MaxValue)
            {
                return GetColumnColor(columnCompare);
            }

            if (rowCompare.RowLeftID == ulong.MaxValue || rowCompare.RowRightID == ulong.MaxValue)
            {
                return GetRowColor(rowCompare);
            }

            // Equality follows the document's comparer, so values it treats as equal get no color.
            // Example: 'abc' against '' gives CellExtraColor, '' against 'abc' gives
            // CellMissingColor, and 'abc' against 'abd' gives CellDifferentColor if the comparer
            // ranks them unequal.
            if (_documentCompare.Comparer.Compare(valueView, valueOther) != 0)
            {
                if (!string.IsNullOrEmpty(valueView) && string.IsNullOrEmpty(valueOther))
                {
                    return _gridCompareHighlight.CellExtraColor;
                }

                if (string.IsNullOrEmpty(valueView) && !string.IsNullOrEmpty(valueOther))
                {
                    return _gridCompareHighlight.CellMissingColor;
                }

                return _gridCompareHighlight.CellDifferentColor;
            }

            return null;
        }
        #endregion
    }
}
