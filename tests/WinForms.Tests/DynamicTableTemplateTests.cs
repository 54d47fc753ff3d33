using WelmeLio.Core.DynamicTable.DataOperation.Macro;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Template;
using Xunit;

namespace WinForms.Tests
{
    public class DynamicTableTemplateTests
    {
        /// <summary>
        /// A column layout applied to the columns of a loaded table: the table's columns take the layout's type and
        /// format, and the cells are converted to the new type.
        /// </summary>
        [Fact]
        public void LayoutAppliedToATableChangesItsColumnsAndCells()
        {
            Table tblData = TableExtensions.LoadCSVFile(WinFormsTests.WriteTemp("Item,Price\nTea,2\nCoffee,3\n"));
            TemplateColumnCollection tccLayout = new TemplateColumnCollection();
            TemplateColumn tcPrice = tccLayout.Add("Price");
            tcPrice.ColumnType = Column.StorageType.Number;
            tcPrice.Format = "N0";

            Assert.True(tccLayout.ApplyTo(tblData.Columns, false));

            Column colPrice = tblData.Columns["Price"];
            Assert.Equal(Column.StorageType.Number, colPrice.ColumnType);
            Assert.Equal("N0", colPrice.Format);
            Assert.Equal(3L, tblData[1, colPrice]);
        }

        /// <summary>
        /// A layout file named after a data file in the current folder stays in that folder, and a layout file
        /// with an attribute this version does not know still loads its columns.
        /// </summary>
        [Fact]
        public void LayoutFileBesideTheDataLoadsWithAnUnknownAttribute()
        {
            Assert.Equal("sales.csv.layout", TemplateColumnCollection.MakeLayoutFileName("sales.csv"));

            string strLayout = WinFormsTests.WriteTemp("<columns units=\"px\">\n" +
                "<column namemask=\"Item\" type=\"Text\" visible=\"True\" columnwidth=\"120\" />\n" +
                "<column namemask=\"Price\" type=\"Number\" visible=\"False\" sortorder=\"1\" />\n" +
                "</columns>\n");
            TemplateColumnCollection tccLoaded = TemplateColumnCollection.LoadTemplate(strLayout);

            Assert.Equal(2, tccLoaded.Count);
        }
    }
}
