using System;
using System.Linq;
using System.Xml.Linq;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.DataOperation.Macro;
using WelmeLio.Core.DynamicTable.DataOperation.Output;
using WelmeLio.Core.DynamicTable.Grid.ReportOutput;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WinFormsGrid;
using Xunit;
using Monitor = WelmeLio.Core.Architecture.Threading.Background.Monitor;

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

        /// <summary>
        /// XML export of a table with a "#" column, a year column and a column of stored ids (not strings): each
        /// column is an element holding its value, and the document reads back.
        /// </summary>
        [Fact]
        public void XmlExportWritesEachColumnAsAnElement()
        {
            Table tblSales = TableExtensions.LoadCSVFile(WinFormsTests.WriteTemp("#,Region,2024\n1,North,120\n2,South,95\n"));
            tblSales.Columns.BeginEdit();
            Column colRef = tblSales.Columns.Add("Ref", typeof(Guid));
            tblSales.Columns.EndEdit();
            Guid guidRef = new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff");
            tblSales[0, colRef] = guidRef;
            ExportStorageBuffer esbXml = new ExportStorageBuffer();

            new ExportPump(tblSales, new ExportProcessorXML(esbXml)).ExecuteTask(Monitor.Empty);

            XElement xeRow = XDocument.Parse(esbXml.Result).Root.Elements("Row").First();
            Assert.Equal(new[] { "_", "Region", "_2024", "Ref" }, xeRow.Elements().Select(xe => xe.Name.LocalName));
            Assert.Equal(new[] { "1", "North", "120", guidRef.ToString() }, xeRow.Elements().Select(xe => xe.Value));
        }
    }
}
