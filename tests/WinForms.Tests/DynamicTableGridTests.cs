using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;
using WinFormsGrid;
using Xunit;

namespace WinForms.Tests
{
    public class DynamicTableGridTests
    {
        /// <summary>
        /// A block selected after an earlier selection was read: the grid's iterator walks the new block.
        /// </summary>
        [Fact]
        public void IteratorWalksTheSelectionJustMade()
        {
            WinFormsTests.RunSta(() =>
            {
                using (GridForm frmGrid = WinFormsTests.OpenGrid())
                {
                    frmGrid.Grid.SelectCells(new CellRect(0, 0, 0, 0));
                    Assert.Equal(1, frmGrid.Grid.Selection.CellCount);

                    frmGrid.Grid.SelectCells(new CellRect(1, 2, 1, 1));
                    ICellIterator itSelection = frmGrid.Grid.CreateIterator();

                    Assert.Equal(new CellRect(1, 2, 1, 1), itSelection.Bounds);
                    Assert.Equal(new[] { "Boston", "Boston" }, itSelection.CellValues<string>());
                }
            });
        }
    }
}
