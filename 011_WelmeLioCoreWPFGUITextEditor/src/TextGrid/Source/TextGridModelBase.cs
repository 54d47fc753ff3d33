using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source
{
    /// <summary>
    /// Base of the grid models: keeps the views showing the model and passes changes on to them.
    /// The edit, drag-fill and command hooks do nothing until a derived model takes them over.
    /// </summary>
    public abstract class TextGridModelBase : IFastGridModel
    {
        private readonly List<ITextGridView> _views = new List<ITextGridView>();
        private int? _frozenRows;

        protected TextGridModelBase()
        {
        }

        /// <summary>
        /// A copy shows the same frozen rows as its source; it has no views of its own yet.
        /// </summary>
        protected TextGridModelBase(TextGridModelBase gridModelCopy)
        {
            _frozenRows = gridModelCopy?._frozenRows;
        }

        public abstract int ColumnCount { get; }

        public abstract int RowCount { get; }

        public abstract ICellPresenter GetGridHeader(ITextGridView view, CellState cellStatus);

        public abstract ICellPresenter GetColumnHeader(ITextGridView view, int column, CellState cellStatus);

        public abstract ICellPresenter GetRowHeader(ITextGridView view, int row, CellState cellStatus);

        public abstract ICellPresenter GetCell(ITextGridView view, int row, int column, CellState cellStatus);

        #region Views

        /// <summary>
        /// The views showing this model.
        /// </summary>
        public IReadOnlyList<ITextGridView> Views => _views;

        public virtual void AttachView(ITextGridView view)
        {
            if (!_views.Contains(view))
                _views.Add(view);
        }

        public virtual void DetachView(ITextGridView view)
        {
            _views.Remove(view);
        }

        public void InvalidateAll() => _views.ForEach(view => view.InvalidateAll());

        public void NotifyRefresh()
        {
            if (_holdNotify > 0)
                _pendingRefresh = true;
            else
                _views.ForEach(view => view.NotifyRefresh());
        }

        public void NotifyAddedRows()
        {
            if (_holdNotify > 0)
                _pendingAddedRows = true;
            else
                _views.ForEach(view => view.NotifyAddedRows());
        }

        private int _holdNotify;
        private bool _pendingRefresh;
        private bool _pendingAddedRows;

        /// <summary>
        /// Holds refresh notices (nested) until ReleaseNotify, which sends them once.
        /// </summary>
        public void HoldNotify() => _holdNotify++;

        public void ReleaseNotify()
        {
            if (_holdNotify == 0 || --_holdNotify > 0)
                return;
            if (_pendingRefresh)
                _views.ForEach(view => view.NotifyRefresh());
            else if (_pendingAddedRows)
                _views.ForEach(view => view.NotifyAddedRows());
            _pendingRefresh = false;
            _pendingAddedRows = false;
        }

        public void AutoSizeColumns(bool allColumns) => _views.ForEach(view => view.AutoSizeVisibleColumns(allColumns));

        public void ScrollModelIntoView(Cell cell) => _views.ForEach(view => view.ScrollModelIntoView(cell));

        /// <summary>
        /// True when any view scrolled.
        /// </summary>
        public bool SetColumnScrollPercent(double scrollPositionPerc)
        {
            bool changed = false;
            foreach (var view in _views)
                changed |= view.SetColumnScrollPercent(scrollPositionPerc);
            return changed;
        }

        public bool SetTopRowVisible(int topRow)
        {
            bool changed = false;
            foreach (var view in _views)
                changed |= view.SetTopRowVisible(topRow);
            return changed;
        }

        public bool SetColumnWidth(int column, double width)
        {
            bool changed = false;
            foreach (var view in _views)
                changed |= view.SetColumnWidth(column, width);
            return changed;
        }

        /// <summary>
        /// Sets how many rows stay at the top; the views read it when they next arrange.
        /// </summary>
        public bool SetFrozenRow(int? frozen)
        {
            if (_frozenRows == frozen)
                return false;
            _frozenRows = frozen;
            return true;
        }

        #endregion

        public virtual int? GetFrozenColumns() => null;

        public virtual int? GetFrozenRows() => _frozenRows;

        /// <summary>
        /// A run of nines as wide as the largest row number shown, for sizing the row header.
        /// </summary>
        protected string GetRowHeaderMeasurementText(int rowNumberOffset)
        {
            int highest = Math.Max(RowCount - 1 + rowNumberOffset, 1);
            return new string('9', highest.ToString().Length);
        }

        #region Hooks

        public virtual void ColumnWidthChanged(int columnIndex, double newColumnWidth)
        {
        }

        public virtual void ColumnScrollChanged(double scrollPosition, double scrollPositionPerc)
        {
        }

        public virtual void TopRowVisibleChanged(int topRow)
        {
        }

        /// <summary>
        /// The text to edit, or null when the column header can't be edited.
        /// </summary>
        public virtual string BeginColumnEdit(ITextGridView view, int column) => null;

        public virtual void CommitColumnEdit(ITextGridView view, int column, string value)
        {
        }

        public virtual void CancelColumnEdit(ITextGridView view, int column)
        {
        }

        /// <summary>
        /// The text to edit, or null when the cell can't be edited.
        /// </summary>
        public virtual string BeginCellEdit(ITextGridView view, int row, int column) => null;

        public virtual void CommitCellEdit(ITextGridView view, int row, int column, string value)
        {
        }

        public virtual void CancelCellEdit(ITextGridView view, int row, int column)
        {
        }

        public virtual void EditingValueChanged(ITextGridView view)
        {
        }

        /// <summary>
        /// False refuses the fill.
        /// </summary>
        public virtual bool BeginDragFill(ITextGridView view, CellRect source) => false;

        public virtual void CommitDragFill(ITextGridView view, CellRect source, CellRect fill)
        {
        }

        public virtual void CancelDragFill(ITextGridView view, CellRect source)
        {
        }

        public virtual void HandleCommand(ITextGridView view, CommandAction commandAction, Cell address, object commandParameter, ref bool handled)
        {
        }

        #endregion
    }
}
