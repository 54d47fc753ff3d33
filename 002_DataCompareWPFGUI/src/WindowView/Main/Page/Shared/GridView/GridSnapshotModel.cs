/*
 * Presents a frozen copy of a grid. The second constructor captures a GridViewModel's column list,
 * its row sort and the values of a window of consecutive rows, and later presentation calls read
 * only that copy. Row numbering covers the full captured row count, but only rows inside the
 * window show values; other in-range rows show an ellipsis. Only the parameterless constructor
 * adds the multiline effects. It also leaves the snapshot empty, so the model reports zero columns
 * and presents no cells or column headers.
 */
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Shared;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using DataCompare.WPFGUI.Services;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Effects;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using System;
using System.Collections.Generic;
using TextStoreConstant = WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView
{
    public class GridSnapshotModel : TextGridModelSimple
    {
        #region Fields

        /// <summary>
        /// Copy of the source columns. It is null after the parameterless constructor, and
        /// ColumnCount, PresentColumnHeader and PresentCell all check for that.
        /// </summary>
        readonly ColumnCollection _columnsSnapShot;
        /// <summary>
        /// Sort state read by PresentColumnHeader to pick the arrow images.
        /// </summary>
        readonly RowSort _rowSortSnapShot;
        /// <summary>
        /// Source index of the first captured row, adjusted so the window ends at the last source
        /// row when it would otherwise run past it.
        /// </summary>
        readonly int _rowOffset;
        /// <summary>
        /// Total source row count at construction, reported as RowCount even though at most
        /// windowSize rows are stored.
        /// </summary>
        readonly int _rowCount;
        /// <summary>
        /// Captured row values. Entry i holds the values of source row _rowOffset + i.
        /// </summary>
        readonly List<string[]> _listSnapShotRows = new List<string[]>();
        #endregion // Fields

        #region Constructor

        public GridSnapshotModel()
        {
            // If the visual service is missing or is not the DataCompare type, the default
            // highlight scheme created below is used.
            DataCompareAppVisualService dataCompareAppVisualService = ApplicationInstance.Current.Services.Locate<IAppVisualService>() as DataCompareAppVisualService;

            GridSchemeHighlight gridSchemeHighlight = dataCompareAppVisualService?.SchemeHighlight ?? GridSchemeHighlight.CreateSchema();

            ColumnHeaderEffects.Add(new MultiLineEffectColumn(gridSchemeHighlight.MultilineTextColor));

            CellEffects.Add(new MultiLineEffectCell(gridSchemeHighlight.MultilineTextColor));
        }

        public GridSnapshotModel(GridViewModel gridView, int rowOffset, int windowSize)
            : base(gridView)
        {
            int startRow = 0;

            // Example: with 100 source rows, rowOffset 95 and windowSize 10, 95 + 10 > 100, so
            // rowOffset becomes 90 and rows 90–99 are captured.
            if (rowOffset + windowSize > gridView.DataSource.Rows.Count)
            {
                rowOffset = gridView.DataSource.Rows.Count - windowSize;
            }

            // Needed when the source has fewer rows than windowSize. Example: with 4 rows and
            // windowSize 10, the shift above gives -6, which is raised to 0 here.
            rowOffset = Math.Max(rowOffset, 0);

            _columnsSnapShot = new ColumnCollection(gridView.DataSource.Columns);
            _rowSortSnapShot = gridView.DataSource.Rows.Sort;
            _rowOffset = rowOffset;
            _rowCount = gridView.DataSource.Rows.Count;

            // Stops after windowSize rows or at the end of the source, whichever comes first.
            while (startRow < windowSize && _rowOffset + startRow < _rowCount)
            {
                _listSnapShotRows.Add(gridView.DataSource.Rows[_rowOffset + startRow].GetValues());

                startRow++;
            }
        }
        #endregion // Constructor

        #region ColumnCount 

        public override int ColumnCount => _columnsSnapShot?.Count ?? 0;
        #endregion // ColumnCount

        #region RowCount

        public override int RowCount => _rowCount;
        #endregion // RowCount

        #region PresentGridHeader

        public override void PresentGridHeader(CellPresenterGridHeader presenter)
        {
        }
        #endregion // PresentGridHeader

        #region PresentColumnHeader

        public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            if (_columnsSnapShot == null)
            {
                return;
            }

            // Out-of-range columns leave the presenter unchanged.
            if (_columnsSnapShot.IsIndexInRange(presenter.Column))
            {
                Column column = _columnsSnapShot[presenter.Column];
                presenter.ColumnID = column.ID;
                presenter.ColumnName = column.Name;

                // A null sort property means the column is unsorted in the captured sort, so no
                // sort image is set.
                RowSortProperty rowSortProperty = _rowSortSnapShot[column];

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

                if (CellStateHelper.IsMeasurement(presenter.CellStatus))
                {
                    return;
                }
            }
        }
        #endregion // PresentColumnHeader

        #region PresentRowHeader

        public override void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            // Measurement passes get a run of zeros as wide as the largest row label, with a
            // minimum of three. Example: 12345 rows and a RowNumberOffset of 1 give
            // floor(log10(12346)) + 1 = 5 zeros.
            if (CellStateHelper.IsMeasurement(presenter.CellStatus))
            {
                if (_rowCount > 0)
                {
                    int requiredChars = Math.Max((int)Math.Floor(Math.Log10(_rowCount + RowNumberOffset)) + 1, 3);

                    presenter.RowName = new string('0', requiredChars);
                }
                else
                {
                    presenter.RowName = new string('0', 3);
                }
                return;
            }

            // The snapshot keeps no source row IDs, so only the label is meaningful here. It is
            // the row index shifted by RowNumberOffset.
            if (presenter.Row >= 0 && (presenter.Row < _rowCount))
            {
                presenter.RowID = 0;
                presenter.RowName = (presenter.Row + RowNumberOffset).ToString();
            }
        }
        #endregion // PresentRowHeader

        #region PresentCell

        public override void PresentCell(CellPresenterCellText presenter)
        {
            if (_columnsSnapShot == null)
            {
                return;
            }

            int intRow = presenter.Row;
            int intColumn = presenter.Column;

            if (_columnsSnapShot.IsIndexInRange(intColumn) && IsRowIndexInRange(intRow))
            {
                // Example: with _rowOffset 90, grid row 95 maps to snapshot index 5, while grid
                // row 10 maps to -80 and shows the ellipsis below.
                int intSnapShotIndex = ToSnapShotIndex(intRow);

                Column column = _columnsSnapShot[intColumn];

                if (IsSnapShotInRange(intSnapShotIndex))
                {
                    string[] rowSnapShot = _listSnapShotRows[intSnapShotIndex];
                    // Values are read by the same column position used to index _columnsSnapShot.
                    presenter.CellText = rowSnapShot[intColumn];

                    // Captured rows stop here during measurement before ColumnID is set, while
                    // uncaptured rows fall through and still receive it.
                    if (CellStateHelper.IsMeasurement(presenter.CellStatus))
                    {
                        return;
                    }
                }
                else
                {
                    presenter.CellText = "...";
                }

                presenter.ColumnID = column.ID;
            }
        }
        #endregion // PresentCell

        #region IsRowIndexInRange

        /// <summary>
        /// Checks if the specified zero based index is valid for the data source
        /// </summary>
        /// <param name="intIndex">Index value to check</param>
        /// <returns>True if valid, else false</returns>
        private bool IsRowIndexInRange(int intIndex)
        {
            return ((intIndex >= 0) && (intIndex < _rowCount));
        }
        #endregion // IsRowIndexInRange

        #region ToSnapShotIndex

        /// <summary>
        /// Converts a grid row index to a position in _listSnapShotRows. Results outside 0..Count-1
        /// mean the row lies outside the captured window.
        /// </summary>
        private int ToSnapShotIndex(int intIndex)
        {
            return intIndex - _rowOffset;
        }
        #endregion // ToSnapShotIndex

        #region IsSnapShotRowIndexInRange

        /// <summary>
        /// Checks if the specified index is valid for the column snapshot
        /// </summary>
        /// <param name="intIndex">Index value to check</param>
        /// <returns>True if value, else false</returns>
        private bool IsSnapShotInRange(int intIndex)
        {
            return ((intIndex >= 0) && (intIndex < _listSnapShotRows.Count));
        }
        #endregion // IsSnapShotRowIndexInRange
    }
}
