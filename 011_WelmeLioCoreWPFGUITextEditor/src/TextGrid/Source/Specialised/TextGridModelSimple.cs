using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using static WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper.CellStateHelper;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised
{
    /// <summary>
    /// Supplies a fixed presenter for each kind of cell and leaves only the content to subclasses;
    /// shared effects are applied after the subclass has filled the presenter.
    /// </summary>
    public abstract class TextGridModelSimple : TextGridModelBase
    {
        #region Support Objects
        /// <summary>
        /// One presenter per kind is reused for every call, so a returned presenter is only valid
        /// until the next request of the same kind.
        /// </summary>
        private readonly CellPresenterGridHeader       _gridPresenter    = new CellPresenterGridHeader();
        private readonly CellPresenterColumnHeader     _columnPresenter  = new CellPresenterColumnHeader();
        private readonly CellPresenterRowHeader        _rowPresenter     = new CellPresenterRowHeader();
        private readonly CellPresenterCellText         _cellPresenter    = new CellPresenterCellText();

        // Shared effect collections, applied to the matching presenter after it is populated.
        private readonly PresentEffectCollection _listGridEffects   = new PresentEffectCollection();
        private readonly PresentEffectCollection _listColumnEffects = new PresentEffectCollection();
        private readonly PresentEffectCollection _listRowEffects    = new PresentEffectCollection();
        private readonly PresentEffectCollection _listCellEffects   = new PresentEffectCollection();

        #endregion
        #region Constructors
        protected TextGridModelSimple()
        {
            
        }
        protected TextGridModelSimple(TextGridModelSimple gridViewCopy) : base(gridViewCopy)
        {
        }

        #endregion
        #region Fields
        /// <summary>
        /// Added to the zero-based row index for display, so the default of 1 shows row 0 as "1".
        /// </summary>
        private int       _rowNumberOffset = 1;
        #endregion
        #region Methods
        /// <summary>
        /// Any int is accepted, including zero or negative values, and it takes effect on the next
        /// row header request.
        /// </summary>
        public int RowNumberOffset { get => _rowNumberOffset; set => _rowNumberOffset = value; }

        #endregion
        #region Methods
        /// <summary>
        /// Virtual so that subclasses can replace the numbering; the base version shows the row
        /// index plus the offset.
        /// </summary>
        public virtual void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            // Measurement passes get width sample text from the offset rather than a real row
            // number.
            if (presenter.CellStatus.IsMeasurement())
                presenter.RowName = GetRowHeaderMeasurementText(_rowNumberOffset);
            else
            {
                // RowID is reset to 0 on every normal pass, so an override that needs another id
                // must set it after calling this.
                presenter.RowID = 0;
                // With the default offset of 1, row 41 is shown as "42".
                presenter.RowName = (presenter.Row + _rowNumberOffset).ToString();
            }
        }
        #endregion

        #region Effect Collections
        /// <summary>
        /// Effects applied to every grid header presenter.
        /// </summary>
        public PresentEffectCollection GridHeaderEffects   => _listGridEffects;

        /// <summary>
        /// Effects applied to every column header presenter.
        /// </summary>
        public PresentEffectCollection ColumnHeaderEffects => _listColumnEffects;

        /// <summary>
        /// Effects applied to every row header presenter.
        /// </summary>
        public PresentEffectCollection RowHeaderEffects    => _listRowEffects;

        /// <summary>
        /// Effects applied to every cell presenter.
        /// </summary>
        public PresentEffectCollection CellEffects         => _listCellEffects;

        /// <summary>
        /// Clears all global effect collections.
        /// </summary>
        public void ClearAllEffects()
        {
            _listGridEffects.Clear();
            _listColumnEffects.Clear();
            _listRowEffects.Clear();
            _listCellEffects.Clear();
        }
        #endregion
        #region IInfiniteTextGridModel
        public override ICellPresenter GetGridHeader(ITextGridView view, CellState cellStatus)
        {
            // The corner has neither a column nor a row, so both are -1.
            _gridPresenter.Relocate(-1, -1, cellStatus, true);
            PresentGridHeader(_gridPresenter);
            // Effects run after the subclass fills the presenter, so they can override what it
            // set.
            _listGridEffects.Apply(_gridPresenter);
            return _gridPresenter;
        }
        public override ICellPresenter GetColumnHeader(ITextGridView view, int column, CellState cellStatus)
        {
            // Column headers have no row, so the row is passed as -1.
            _columnPresenter.Relocate(column, -1, cellStatus, false);
            PresentColumnHeader(_columnPresenter);
            _listColumnEffects.Apply(_columnPresenter);
            return _columnPresenter;
        }
        public override ICellPresenter GetRowHeader(ITextGridView view, int row, CellState cellStatus)
        {
            // Row headers have no column, so the column is passed as -1.
            _rowPresenter.Relocate(-1, row, cellStatus, false);
            PresentRowHeader(_rowPresenter);
            _listRowEffects.Apply(_rowPresenter);
            return _rowPresenter;
        }
        public override ICellPresenter GetCell(ITextGridView view, int row, int column, CellState cellStatus)
        {
            // Relocate takes the column before the row, which is the reverse of this method's
            // parameter order.
            _cellPresenter.Relocate(column, row, cellStatus, false);
            PresentCell(_cellPresenter);
            _listCellEffects.Apply(_cellPresenter);
            return _cellPresenter;
        }

        #endregion

        #region Presentation Interface
        /// <summary>
        /// Populates <paramref name="presenter"/> with the content that should
        /// appear in the grid's top-left corner header cell.
        /// </summary>
        public abstract void PresentGridHeader(CellPresenterGridHeader presenter);

        /// <summary>
        /// Populates <paramref name="presenter"/> with the content that should
        /// appear in the column header for the presenter's column.
        /// </summary>
        public abstract void PresentColumnHeader(CellPresenterColumnHeader presenter);

        /// <summary>
        /// Populates <paramref name="presenter"/> with the content that should
        /// appear in the data cell at the presenter's column and row.
        /// </summary>
        public abstract void PresentCell(CellPresenterCellText presenter);
        #endregion
    }
}
