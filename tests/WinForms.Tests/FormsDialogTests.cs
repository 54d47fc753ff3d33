/*
 * Tests for dialogs, a search options object and the grid column editors. The on-screen tests run
 * inside WinFormsTests.RunSta. Each one shows its form and calls Application.DoEvents so that
 * handles and layout exist before controls are looked up by name. The grid test edits a cell
 * through its hosted editor control and then moves CurrentCell away to end the edit before it
 * checks the DataTable.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.GUI.Wizards.ExportWizard;
using WelmeLio.Core.Forms.Data;
using WelmeLio.Core.Forms.Dialogs;
using WelmeLio.Core.Forms.Dialogs.Search;
using Xunit;

namespace WinForms.Tests
{
    public class FormsDialogTests
    {
        /// <summary>
        /// Of the three documents, the second is unchecked before Act All is clicked, yet all three
        /// are expected back, so Act All ignores the check state.
        /// </summary>
        [Fact]
        public void ActAllReturnsTheUncheckedDocumentsToo()
        {
            WinFormsTests.RunSta(() =>
            {
                using (MultiDocumentAction_Dialog dlgAction = new MultiDocumentAction_Dialog())
                {
                    dlgAction.ActionVerb = "Save";
                    dlgAction.AddColumn("Name", "Name");
                    dlgAction.AddDocuments(new object[] { new { Name = "a.csv" }, new { Name = "b.csv" }, new { Name = "c.csv" } });
                    // The handler runs once the modal dialog is visible and its controls exist.
                    // ShowDialog returns only after the dialog closes, so the click is expected to
                    // close it.
                    dlgAction.Shown += (sender, e) =>
                    {
                        ListView lvDocuments = (ListView)dlgAction.Controls["lvDocuments"];
                        lvDocuments.Items[1].Checked = false;
                        ((Button)dlgAction.Controls["btnActAll"]).PerformClick();
                    };

                    dlgAction.ShowDialog();
                    Assert.Equal(3, dlgAction.GetActionDocuments().Length);
                }
            });
        }

        [Fact]
        public void SearchRegexFollowsOptionsSetByTheHost()
        {
            SearchReplace srSearch = new SearchReplace();

            srSearch.FindWhat = "Boston";
            Assert.True(srSearch.GetSearchRegex().IsMatch("Boston"));

            // With default options, "London" also matches "london", so matching ignores case
            // unless MatchCase is set.
            srSearch.FindWhat = "London";
            Assert.True(srSearch.GetSearchRegex().IsMatch("London"));
            Assert.True(srSearch.GetSearchRegex().IsMatch("london"));

            // MatchCase is set after earlier regexes were built, so each GetSearchRegex call has
            // to read the current options.
            srSearch.MatchCase = true;
            Assert.False(srSearch.GetSearchRegex().IsMatch("london"));
        }

        [Fact]
        public void SelectColumnShowsTheNamesOfATableSource()
        {
            DataTable dtCities = new DataTable();
            dtCities.Columns.Add("ID", typeof(int));
            dtCities.Columns.Add("Name", typeof(string));
            dtCities.Rows.Add(1, "London");
            dtCities.Rows.Add(2, "Boston");

            DataGridSelectColumn dgscCity = new DataGridSelectColumn();
            // "Name" is shown and "ID" is the key, so GetItem(2) returns "Boston" and GetItem(1)
            // returns "London", mapped by key rather than by row order.
            Assert.True(dgscCity.SetDataSource(dtCities, "Name", "ID"));

            Assert.Equal("Boston", dgscCity.GetItem(2));
            Assert.Equal("London", dgscCity.GetItem(1));
        }

        [Fact]
        public void GridColumnsWriteTheChosenValues()
        {
            WinFormsTests.RunSta(() =>
            {
                DataTable dtPeople = new DataTable("People");
                dtPeople.Columns.Add("Name", typeof(string));
                dtPeople.Columns.Add("City", typeof(int));
                dtPeople.Columns.Add("Role", typeof(int));
                dtPeople.Columns.Add("Photo", typeof(byte[]));
                dtPeople.Rows.Add("Ada", 1, 1, DBNull.Value);
                // Bob's city key 3 has no item yet, and his Role is DBNull while Ada's is 1; the
                // steps below depend on these values.
                dtPeople.Rows.Add("Bob", 3, DBNull.Value, DBNull.Value);

                DataGridSelectColumn dgscCity = new DataGridSelectColumn { MappingName = "City" };
                DataGridLookupColumn dglcRole = new DataGridLookupColumn { MappingName = "Role" };
                dglcRole.SetSource(new[] { new { Key = 1, Name = "Admin" }, new { Key = 2, Name = "User" } }, "Key", "Name");
                DataGridTableStyle dgtsPeople = new DataGridTableStyle { MappingName = "People" };
                dgtsPeople.GridColumnStyles.Add(new DataGridTextBoxColumn { MappingName = "Name" });
                dgtsPeople.GridColumnStyles.Add(dgscCity);
                dgtsPeople.GridColumnStyles.Add(dglcRole);
                dgtsPeople.GridColumnStyles.Add(new DataGridDataPictureColumn { MappingName = "Photo" });

                using (Form frmGrid = new Form())
                {
                    DataGrid dgPeople = new DataGrid { Dock = DockStyle.Fill };
                    frmGrid.Controls.Add(dgPeople);
                    dgPeople.TableStyles.Add(dgtsPeople);
                    dgPeople.DataSource = dtPeople;
                    frmGrid.Show();
                    Application.DoEvents();

                    // Cities loaded while the grid shows the column: the editor offers them and keeps the key.
                    dgscCity.AddItem(1, "London");
                    dgscCity.AddItem(2, "Boston");
                    dgscCity.AddItem(3, "Paris");
                    // Cell (1, 1) is Bob's City with key 3, so the visible ComboBox editor should
                    // show Paris.
                    dgPeople.CurrentCell = new DataGridCell(1, 1);
                    string strCityShown = dgPeople.Controls.OfType<ComboBox>().Single(cb => cb.Visible).Text;
                    // Leaving the cell ends the edit; the row must still hold key 3, not the shown
                    // text.
                    dgPeople.CurrentCell = new DataGridCell(0, 0);
                    Assert.Equal("Paris", strCityShown);
                    Assert.Equal(3, dtPeople.Rows[1]["City"]);

                    // A row without a role, edited after a row with one: choosing the first role is written.
                    dgPeople.CurrentCell = new DataGridCell(0, 2);
                    dgPeople.CurrentCell = new DataGridCell(1, 2);
                    dgPeople.Controls.OfType<ComboBox>().Single(cb => cb.Visible).SelectedIndex = 0;
                    dgPeople.CurrentCell = new DataGridCell(0, 0);
                    Assert.Equal(1, dtPeople.Rows[1]["Role"]);

                    // A picture set on a row without one is written.
                    dgPeople.CurrentCell = new DataGridCell(0, 3);
                    dgPeople.Controls.OfType<DataPicture>().Single().Image = new Bitmap(4, 4);
                    dgPeople.CurrentCell = new DataGridCell(0, 0);
                    Assert.IsType<byte[]>(dtPeople.Rows[0]["Photo"]);
                }
            });
        }

        [Fact]
        public void WizardHeaderKeepsRoomForTheDescription()
        {
            WinFormsTests.RunSta(() =>
            {
                using (FormExportWizard frmWizard = new FormExportWizard())
                {
                    frmWizard.Show();
                    Application.DoEvents();
                    SplitContainer splitContainer = (SplitContainer)frmWizard.Controls["splitContainer"];
                    Label lblDescription = WinFormsTests.Find<Label>(splitContainer.Panel1, "lblDescription");

                    // After layout the description label must be taller than one line of its font;
                    // the message reports the actual height when the check fails.
                    Assert.True(lblDescription.Height > lblDescription.Font.Height, "description height " + lblDescription.Height);
                }
            });
        }
    }
}
