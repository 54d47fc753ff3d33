using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.DataOperation.Macro;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using Xunit;

namespace WinForms.Tests
{
    public class Issue34Tests
    {
        /// <summary>
        /// The example's table and grid view (as GridProgram and GridForm make them; no display needed): a value
        /// written as Replace All writes it tells the grid, which listens to the view's rows, that its row changed.
        /// </summary>
        [Fact]
        public void ReplacedValueTellsTheGridItsRowChanged()
        {
            string strFile = Path.GetTempFileName();
            File.WriteAllText(strFile, "Name,City\nAda Lovelace,London\nBarbara Liskov,Boston\n");
            ViewTable view = TableExtensions.LoadCSVFile(strFile).CreateSimpleView();
            List<Row> lstUpdated = new List<Row>();
            view.Rows.RowChange += (s, e) => { if (e.Change == RowChangeType.Updated) lstUpdated.Add(e.Row); };

            new CellIterator(view, new CellRect(view)) { Position = new Cell(1, 1) }.FormatedValue = "Cambridge";

            Assert.Equal(new[] { view.Rows[1] }, lstUpdated);
        }
    }
}
