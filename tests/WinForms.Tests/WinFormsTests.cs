/*
 * Exercises the grid, the search dialog, the text import dialog and table import on small CSV
 * tables, and holds helpers that the other test classes share. RunSta runs a body on a new STA
 * thread and rethrows its failure. WriteTemp writes text to a new temp file, whose path is passed
 * to TableExtensions.LoadCSVFile or a reader. OpenGrid loads the shared CSV into a shown GridForm,
 * and Find locates a named child control. Tests that build controls go through RunSta; the two
 * that touch only tables and views run on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.DataOperation.Input;
using WelmeLio.Core.DynamicTable.DataOperation.Macro;
using WelmeLio.Core.DynamicTable.Events;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Grid.Editors;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Forms.Dialogs.Search;
using WelmeLio.Core.Text.Gui.Dialogs;
using WelmeLio.Core.Text.Gui.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WinFormsGrid;
using Xunit;

namespace WinForms.Tests
{
    public class WinFormsTests
    {
        /// <summary>
        /// Header plus three rows. London is in row 0 and Boston in rows 1 and 2, in column 1; the
        /// search and replace tests rely on these positions.
        /// </summary>
        private const string CSV = "Name,City,Phone\nAda Lovelace,London,020 7946 0001\nBarbara Liskov,Boston,617 555 0105\nMargaret Hamilton,Boston,617 555 0107\n";

        /// <summary>
        /// Runs the body on its own STA thread (the WinForms controls want one) and rethrows what it threw.
        /// </summary>
        internal static void RunSta(Action body)
        {
            Exception exThrown = null;
            Thread thread = new Thread(() =>
            {
                // The exception is caught inside the thread because an unhandled exception on a
                // worker thread ends the whole process rather than failing one test.
                try { body(); }
                catch (Exception ex) { exThrown = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // Join has returned, so exThrown is final here. The original exception becomes the
            // inner exception, keeping its type and stack for the test report.
            if (exThrown != null)
                throw new Exception(exThrown.Message, exThrown);
        }

        internal static string WriteTemp(string strText)
        {
            // A GUID in "N" format gives each call its own file, so tests never share or overwrite
            // one another's data. The .csv extension is used for every text written, including
            // layout XML.
            string strFile = Path.Combine(Path.GetTempPath(), "winforms-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(strFile, strText);
            return strFile;
        }

        internal static GridForm OpenGrid()
        {
            GridForm frmGrid = new GridForm(TableExtensions.LoadCSVFile(WriteTemp(CSV)));
            // Showing the form and pumping pending messages creates the handles and finishes
            // layout before a test drives the grid. The caller owns the form and disposes it.
            frmGrid.Show();
            Application.DoEvents();
            return frmGrid;
        }

        internal static T Find<T>(Control ctlParent, string strName) where T : Control
        {
            // Controls.Find with true searches all descendants. Single throws when no control or
            // more than one has the name, and the cast throws when the control is of another type.
            return (T)ctlParent.Controls.Find(strName, true).Single();
        }

        [Fact]
        public void GridShowsTheStoreRowsAndColumns()
        {
            RunSta(() =>
            {
                using (GridForm frmGrid = new GridForm(TableExtensions.LoadCSVFile(WriteTemp(CSV))))
                {
                    var view = frmGrid.Grid.DataSource;
                    Assert.Equal(new[] { "Name", "City", "Phone" }, Enumerable.Range(0, view.Columns.Count).Select(i => view.Columns[i].Name));
                    Assert.Equal(3, view.Rows.Count);
                    // GetFormatedValue takes zero-based row and column indexes: (1, 0) is the
                    // second data row's Name, and (2, 2) the third row's Phone.
                    Assert.Equal("Barbara Liskov", view.GetFormatedValue(1, 0));
                    Assert.Equal("617 555 0107", view.GetFormatedValue(2, 2));

                    // Shown by a message loop, as a program shows it, the grid paints its cells: the
                    // first column is not one flat colour on screen.
                    Bitmap bmpGrid = null;
                    // The timer fires inside the message loop that Application.Run starts, after
                    // the form has had a second to paint. It copies the grid's screen area and
                    // then closes the form, which ends Run.
                    System.Windows.Forms.Timer timShot = new System.Windows.Forms.Timer { Interval = 1000 };
                    timShot.Tick += (s, e) =>
                    {
                        timShot.Stop();
                        Rectangle rectScreen = frmGrid.Grid.RectangleToScreen(frmGrid.Grid.ClientRectangle);
                        bmpGrid = new Bitmap(rectScreen.Width, rectScreen.Height);
                        using (Graphics grCopy = Graphics.FromImage(bmpGrid))
                            grCopy.CopyFromScreen(rectScreen.Location, Point.Empty, rectScreen.Size);
                        frmGrid.Close();
                    };
                    timShot.Start();
                    Application.Run(frmGrid);
                    // The bottom-right pixel is taken as the background. At least one pixel in x =
                    // 60, y from 0 to 59, must differ from it for the grid to count as painted.
                    Color colCorner = bmpGrid.GetPixel(bmpGrid.Width - 1, bmpGrid.Height - 1);
                    Assert.Contains(Enumerable.Range(0, 60), y => bmpGrid.GetPixel(60, y) != colCorner);
                }
            });
        }

        [Fact]
        public void EditInACellReachesTheStore()
        {
            RunSta(() =>
            {
                using (GridForm frmGrid = OpenGrid())
                {
                    // Starting an edit adds exactly one EditorText to the grid's controls; Single
                    // fails on zero or several.
                    frmGrid.Grid.StartEditRow(1);
                    EditorText etEditor = frmGrid.Grid.Controls.OfType<EditorText>().Single();
                    etEditor.Text = "Barbara Jane Liskov";
                    // Stopping the edit writes the editor's text into the table at row 1, column
                    // 0, and removes the editor, as the two asserts check.
                    frmGrid.Grid.StopEditing();

                    Assert.Equal("Barbara Jane Liskov", frmGrid.Table[1, 0]);
                    Assert.Empty(frmGrid.Grid.Controls.OfType<EditorText>());
                }
            });
        }

        [Fact]
        public void FindAndReplaceChangeTheGridText()
        {
            RunSta(() =>
            {
                using (GridForm frmGrid = OpenGrid())
                {
                    frmGrid.Search().ShowReplace();
                    Application.DoEvents();
                    SearchReplace_Form frmSearch = Application.OpenForms.OfType<SearchReplace_Form>().Single();
                    Find<ComboBox>(frmSearch, "cbFindWhat").Text = "Boston";
                    Find<ComboBox>(frmSearch, "cbReplaceWith").Text = "Cambridge";

                    // Find Next goes to the first Boston, in row 1 and column 1.
                    Find<Button>(frmSearch, "btnFindNext").PerformClick();
                    Assert.Equal(new Cell(1, 1), frmGrid.Grid.CurrentCell);

                    // Replace All changes both Boston cells, in the view and in the table behind
                    // it, and leaves London in row 0 untouched.
                    Find<Button>(frmSearch, "btnReplaceAll").PerformClick();
                    Assert.Equal("Cambridge", frmGrid.Grid.DataSource.GetFormatedValue(1, 1));
                    Assert.Equal("Cambridge", frmGrid.Table[2, 1]);
                    Assert.Equal("London", frmGrid.Table[0, 1]);
                    frmSearch.Close();
                }
            });
        }

        [Fact]
        public void WholeWordGreyedByUseDoesNotStopAWildCardMatch()
        {
            RunSta(() =>
            {
                using (GridForm frmGrid = new GridForm(TableExtensions.LoadCSVFile(WriteTemp("Fruit\napple\npineapple\napples\n"))))
                {
                    frmGrid.Show();
                    frmGrid.Search().ShowFind();
                    Application.DoEvents();
                    SearchReplace_Form frmSearch = Application.OpenForms.OfType<SearchReplace_Form>().Single();
                    // Whole Word is checked before Use, so it stays checked while Use greys it
                    // out. The find must still succeed with the wildcard pattern.
                    Find<CheckBox>(frmSearch, "cbWholeWord").Checked = true;
                    Find<CheckBox>(frmSearch, "cbUse").Checked = true;
                    Find<ComboBox>(frmSearch, "cbFindWhat").Text = "app?e";

                    // The current cell is read before the dialog is closed, because closing it
                    // could change what is selected.
                    Find<Button>(frmSearch, "btnFindNext").PerformClick();
                    var cellFound = frmGrid.Grid.CurrentCell;
                    // Closed before asserting, so a failure leaves no dialog open for the next test.
                    frmSearch.Close();
                    Assert.Equal(new Cell(0, 1), cellFound);
                }
            });
        }

        [Fact]
        public void TextImportDialogReadsWithTheChosenSeparator()
        {
            RunSta(() =>
            {
                using (TextDataImportDialog dlgImport = new TextDataImportDialog())
                {
                    // The file name is set before Show, and the separator only after the dialog is
                    // shown and its controls exist.
                    dlgImport.FileName = WriteTemp("Code;Name;Price\nA1;Tea, green;2.50\nB2;Coffee;3.10\n");
                    dlgImport.Show();
                    Application.DoEvents();
                    dlgImport.Controls.OfType<TextDelimeterControl>().Single().FieldSeparate = ";";

                    DataGridView dgvPreview = Find<DataGridView>(dlgImport, "dgvPreview");
                    Assert.Equal(3, dgvPreview.Columns.Count);
                    // Three columns and two preview rows mean the first line was taken as headers.
                    // The comma in "Tea, green" stays inside one field because ";" is the
                    // separator.
                    Assert.Equal(2, dgvPreview.Rows.Count);
                    using (TextDataReader tdrRead = dlgImport.CreateReader())
                    {
                        Assert.Equal(new[] { "Code", "Name", "Price" }, tdrRead.Headers.Select(h => h.Name));
                        Assert.True(tdrRead.Read());
                        Assert.Equal(new[] { "A1", "Tea, green", "2.50" }, tdrRead.GetValues());
                    }
                }
            });
        }

        /// <summary>
        /// The example's table and grid view (as GridProgram and GridForm make them; no display needed): a value
        /// written as Replace All writes it tells the grid, which listens to the view's rows, that its row changed.
        /// </summary>
        [Fact]
        public void ReplacedValueTellsTheGridItsRowChanged()
        {
            // Builds the same table and view as the grid uses, without any form, so no STA thread
            // is needed.
            ViewTable view = TableExtensions.LoadCSVFile(WriteTemp(CSV)).CreateSimpleView();
            List<Row> lstUpdated = new List<Row>();
            // Only Updated changes are recorded, so other row events cannot make the list differ.
            view.Rows.RowChange += (s, e) => { if (e.Change == RowChangeType.Updated) lstUpdated.Add(e.Row); };

            // Writing through a CellIterator at Cell(1, 1) is the same path Replace All uses, per
            // this test's summary.
            new CellIterator(view, new CellRect(view)) { Position = new Cell(1, 1) }.FormatedValue = "Cambridge";

            // Exactly one Updated event, for row 1, passes; a missing or repeated event fails.
            Assert.Equal(new[] { view.Rows[1] }, lstUpdated);
        }

        [Fact]
        public void ImportIntoATableWithColumnsKeepsEachValueInItsColumn()
        {
            Table tblTarget = TableExtensions.LoadCSVFile(WriteTemp("A,B\n1,2\n"));
            using (CSVReader readerCSV = new CSVReader(WriteTemp("B,C\n3,4\n"), Encoding.UTF8, WelmeLio.Core.TextTable.Shared.DelimeterSet.CreateCSV(), true))
            {
                // LoadInline appends the source rows to the target and matches values to columns
                // by header. The source's B value goes into the target's B column, and C, which
                // the target lacked, is present after the load.
                new ImportFile(readerCSV) { NewColumnTemplate = Column.CreateTemplate("Template", Column.StorageType.Text) }.LoadInline(tblTarget);
            }

            // Row 1 is the appended row; row 0 still holds the target's own "1" and "2".
            Assert.Equal("3", tblTarget[1, tblTarget.Columns.IndexOf("B")]);
            Assert.Equal("4", tblTarget[1, tblTarget.Columns.IndexOf("C")]);
        }
    }
}
