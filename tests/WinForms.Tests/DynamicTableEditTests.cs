using System.Linq;
using WelmeLio.Core.DynamicTable.DataOperation.Macro;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using Xunit;

namespace WinForms.Tests
{
    public class DynamicTableEditTests
    {
        private static string Names(Table table)
        {
            return string.Concat(Enumerable.Range(0, table.Rows.Count).Select(i => table[i, 0]));
        }

        /// <summary>
        /// Undo of row deletes (as the grid's and DataCompare's delete commands capture them) puts every row back in
        /// its place: two rows deleted one after the other at the same index, and a block of selected rows.
        /// </summary>
        [Fact]
        public void DeletedRowsComeBackInTheirPlacesOnUndo()
        {
            Table table = TableExtensions.LoadCSVFile(WinFormsTests.WriteTemp("Name\na\nb\nc\nd\ne\n"));

            table.BeginCapture();
            table.Rows.RemoveAt(1, true);
            table.Rows.RemoveAt(1, true);
            table.EndCapture().ReverseChanges();
            Assert.Equal("abcde", Names(table));

            table.BeginCapture();
            table.CreateSimpleView().Rows.RemoveBlock(new[] { table.Rows[1], table.Rows[3] });
            table.EndCapture().ReverseChanges();
            Assert.Equal("abcde", Names(table));
        }

        /// <summary>
        /// Undo puts back the value a cell had before a capture in which it was changed twice.
        /// </summary>
        [Fact]
        public void CellChangedTwiceComesBackToItsFirstValueOnUndo()
        {
            Table table = TableExtensions.LoadCSVFile(WinFormsTests.WriteTemp("Name\na\nb\n"));

            table.BeginCapture();
            table[1, 0] = "x";
            table[1, 0] = "y";
            table.EndCapture().ReverseChanges();
            Assert.Equal("ab", Names(table));
        }

        /// <summary>
        /// Removing a column's only filter by its index shows every row again, as removing it by value does.
        /// </summary>
        [Fact]
        public void RemovingTheLastFilterOfAColumnShowsAllRows()
        {
            Table table = TableExtensions.LoadCSVFile(WinFormsTests.WriteTemp("Name,City\nAda,London\nBarbara,Boston\nMargaret,Boston\n"));
            ViewFilter view = new ViewFilter(table);
            view.Filter[table.Columns[1]].Add(Filter.Comparison.Equal, "Boston");

            view.Filter[table.Columns[1]].RemoveAt(0);
            Assert.Equal(3, view.Rows.Count);
        }

        /// <summary>
        /// The columns file of a file named without a folder lies beside it, not at the root.
        /// </summary>
        [Fact]
        public void ColumnsFileOfAPlainFileNameStaysInTheCurrentFolder()
        {
            Assert.Equal("export.csv.columns", ColumnCollection.MakeColumnsFileName("export.csv"));
        }
    }
}
