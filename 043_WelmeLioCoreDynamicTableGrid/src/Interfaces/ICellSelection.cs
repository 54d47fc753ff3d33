/*
 * Describes a selection of cells over a report source. It gives the selection's size, bounding
 * rectangle and shape, and checks what kind of region it forms and which rows or columns it
 * touches. It can copy the selection into a CellBlock, build a view of only the selected data, or
 * iterate its cells, optionally limited to a given rectangle.
 */
using System;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.Grid.Interfaces
{
    public interface ICellSelection : IStoreEnumerator, ICellEnumerator
    {
        #region Properties.

        IReportSource DataSource { get; }

        int CellCount { get; }

        CellRect Bounds { get; }

        CellBlock.Shape Shape { get; }

        CellBlock.Shape BlockShape { get; }

        #endregion Properties.
        #region Status.

        Boolean IsSingle();

        Boolean IsBlock();

        Boolean IsAll();

        Boolean IsRows();

        Boolean IsCellRows();

        Boolean IsColumns();

        Boolean IsCellColumns();

        Boolean IsEmpty();

        Boolean IsReadOnly();

        Boolean ContainsRow(int intRow);

        Boolean ContainsColumn(int intColumn);

        #endregion Status.
        #region Operation.

        void Capture(CellBlock cbTarget);

        IReportSource CreateSelectionView();

        ICellIterator CreateIterator();

        ICellIterator CreateIterator(CellRect cellRect);

        #endregion Operation.
    }
}
