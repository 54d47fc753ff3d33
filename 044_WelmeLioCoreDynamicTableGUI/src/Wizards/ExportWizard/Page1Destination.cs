/*
 * The first wizard page chooses where the export goes: a file name typed or picked with a save
 * dialog, or the clipboard. Only the file name is carried between runs, read from the wizard's
 * Settings under ExportFile when the page is initialised and written back when it is destroyed;
 * the radio choice always starts on file.
 */
using System;
using System.Windows.Forms;

using WelmeLio.Core.Forms.Dialogs.Wizard;

namespace WelmeLio.Core.DynamicTable.GUI.Wizards.ExportWizard
{
    /// <summary>
    /// First export page: the export goes to a file or to the clipboard.
    /// </summary>
    public class Page1Destination : UserControl, IWizardPage
    {
        private readonly RadioButton rbFile = new RadioButton { Text = "To a &file:", Checked = true };
        private readonly RadioButton rbClipboard = new RadioButton { Text = "To the &clipboard" };
        private readonly TextBox tbFileName = new TextBox();
        private readonly Button btnBrowse = new Button { Text = "..." };

        public Page1Destination()
        {
            rbFile.SetBounds(10, 10, 120, 24);
            tbFileName.SetBounds(30, 38, 400, 21);
            btnBrowse.SetBounds(435, 37, 30, 23);
            rbClipboard.SetBounds(10, 70, 200, 24);
            btnBrowse.Click += Browse_Click;
            Controls.AddRange(new Control[] { rbFile, tbFileName, btnBrowse, rbClipboard });
        }

        #region IWizardPage Members

        public int PageID
        {
            get { return 1; }
        }

        public bool Persist
        {
            get { return true; }
        }

        public Type GetPreviousPage()
        {
            // Null marks this as the first page, with nothing to go back to.
            return null;
        }

        public bool CanProceed()
        {
            // The file choice needs a name that is not blank after trimming, so spaces alone block
            // Next; the clipboard choice always proceeds.
            return rbClipboard.Checked || tbFileName.Text.Trim().Length > 0;
        }

        public Type GetNextPage()
        {
            // The next page is the same for both destinations.
            return typeof(Page33ConfigXml);
        }

        public string GetTitle()
        {
            return "Step 1 - Select the Destination";
        }

        public string MakeProse()
        {
            return "Export to a file or to the clipboard.";
        }

        public void OnInitialise(WizardDialogBase wizardDialog)
        {
            var wizard = wizardDialog as FormExportWizard;
            // Only a FormExportWizard with Settings set supplies the stored name; any other wizard
            // leaves the box as it is.
            if (wizard != null && wizard.Settings != null)
                tbFileName.Text = wizard.Settings.GetValue("ExportFile", string.Empty);
        }

        public void OnShow(WizardDialogBase wizardDialog)
        {
        }

        public void OnHide(WizardDialogBase wizardDialog)
        {
        }

        public void OnDestroy(WizardDialogBase wizardDialog)
        {
            var wizard = wizardDialog as FormExportWizard;
            if (wizard != null && wizard.Settings != null)
                wizard.Settings["ExportFile"] = tbFileName.Text;
        }

        #endregion

        private void Browse_Click(object sender, EventArgs e)
        {
            // Seeds the dialog with the current text; the filter offers XML first.
            using (SaveFileDialog sfdExport = new SaveFileDialog { Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*", FileName = tbFileName.Text })
            {
                if (sfdExport.ShowDialog(this) == DialogResult.OK)
                {
                    tbFileName.Text = sfdExport.FileName;
                    // Picking a file also switches the destination to file, so the chosen name is
                    // what CanProceed checks.
                    rbFile.Checked = true;
                }
            }
        }
    }
}
