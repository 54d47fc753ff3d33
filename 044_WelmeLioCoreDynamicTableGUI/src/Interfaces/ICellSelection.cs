/*
 * Contract for a grid cell selection: its bounds and shape, predicates that classify it (single,
 * block, all, rows, columns, empty, read-only), row and column membership tests, and ways to copy
 * it into a CellBlock, turn it into a view or iterate its cells.
 */
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Interfaces
{
    public interface ICellSelection : IStoreEnumerator, ICellEnumerator
    {
        IReportSource DataSource { get; }
        int CellCount { get; }

        CellRect Bounds { get; }

        CellBlock.Shape Shape { get; }
        CellBlock.Shape BlockShape { get; }

        bool IsSingle();
        bool IsBlock();
        bool IsAll();
        bool IsRows();
        bool IsCellRows();
        bool IsColumns();
        bool IsCellColumns();
        bool IsEmpty();
        bool IsReadOnly();

        bool ContainsRow(int intRow);
        bool ContainsColumn(int intColumn);

        void Capture(CellBlock cbTarget);

        IReportSource CreateSelectionView();
        ICellIterator CreateIterator();
        ICellIterator CreateIterator(CellRect cellRect);
    }
}
