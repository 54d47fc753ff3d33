/*
 * Drives search commands and file-type filters in WinForms. Each test body runs through
 * WinFormsTests.RunSta on its own STA thread. The first test binds a toolbar button to the
 * find-next command through a CommandBroker that targets the grid, opens the find dialog through
 * GridSearchInstance and makes FindNext throw. It then checks that the broker still updates the
 * button. The second test builds a save filter with a FileListCompiler and assigns it to a real
 * SaveFileDialog.
 */
using System.Linq;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.GUI.Dialogs;
using WelmeLio.Core.Forms.Collections;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Commands;
using WelmeLio.Core.Forms.Dialogs.Search;
using WelmeLio.Core.Text.Helper;
using WinFormsGrid;
using Xunit;

namespace WinForms.Tests
{
    public class FormsCommandTests
    {
        [Fact]
        public void CommandThatFailsLeavesTheBoundControlsUpdating()
        {
            WinFormsTests.RunSta(() =>
            {
                using (GridForm frmGrid = WinFormsTests.OpenGrid())
                {
                    CommandBroker cbBroker = new CommandBroker(frmGrid);
                    cbBroker.Targets.AddTarget(new GridTarget(frmGrid.Grid));
                    cbBroker.Loading = false;
                    ToolStripButton tsbFindNext = new ToolStripButton("Find Next");
                    cbBroker.SourceControls.Add(tsbFindNext, typeof(CmdFindNext));
                    GridSearchInstance gsiSearch = new GridSearchInstance(frmGrid, cbBroker, frmGrid.Grid);

                    gsiSearch.ShowFind();
                    Application.DoEvents();
                    SearchReplace_Form frmSearch = Application.OpenForms.OfType<SearchReplace_Form>().Single();
                    WinFormsTests.Find<CheckBox>(frmSearch, "cbUse").Checked = true;
                    WinFormsTests.Find<ComboBox>(frmSearch, "cbSearchMeathod").SelectedIndex = 1;
                    // With Use checked and the second search method chosen, this find text makes
                    // FindNext throw instead of moving to a match.
                    WinFormsTests.Find<ComboBox>(frmSearch, "cbFindWhat").Text = "Boston (MA";

                    // The find expression is refused, as the dialog's Find Next reports it.
                    Assert.Throws<TextSearch.FindExpressionException>(() => gsiSearch.FindNext());
                    frmSearch.Close();

                    // After the failed search and the closed dialog, the update still reaches the
                    // bound button, and the button ends disabled.
                    cbBroker.UpdateControls(true);
                    Assert.False(tsbFindNext.Enabled);
                }
            });
        }

        [Fact]
        public void SaveFilterOfCategoriesWithoutExtensionsSuitsTheSaveDialog()
        {
            WinFormsTests.RunSta(() =>
            {
                FileListCompiler flcTypes = new FileListCompiler();
                flcTypes.Add("Jpeg");
                flcTypes.Add("Text");

                using (SaveFileDialog dlgSave = new SaveFileDialog())
                {
                    // SaveFileDialog.Filter throws ArgumentException on a malformed filter, so
                    // this assignment shows the string is usable. The two categories add no pairs
                    // of their own, which leaves only the all-files entry.
                    dlgSave.Filter = flcTypes.MakeSaveFilter(true);
                    Assert.Equal("All Files (*.*)|*.*", dlgSave.Filter);
                }
            });
        }
    }
}
