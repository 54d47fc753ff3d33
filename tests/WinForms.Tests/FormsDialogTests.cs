using System;
using System.Data;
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

            srSearch.FindWhat = "London";
            Assert.True(srSearch.GetSearchRegex().IsMatch("London"));
            Assert.True(srSearch.GetSearchRegex().IsMatch("london"));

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
            Assert.True(dgscCity.SetDataSource(dtCities, "Name", "ID"));

            Assert.Equal("Boston", dgscCity.GetItem(2));
            Assert.Equal("London", dgscCity.GetItem(1));
        }
    }
}
