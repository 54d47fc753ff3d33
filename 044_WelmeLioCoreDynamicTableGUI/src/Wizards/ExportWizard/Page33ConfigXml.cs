/*
 * Lets the user choose how XML export writes cell data by mapping four radio buttons to an
 * ExportProcessorXML.CellFormat value and back. OnInitialise loads the choice from the wizard
 * settings under "XmlEncoding", OnDestroy writes it back under the same key, and CreateProcessor
 * hands the current choice to a new XML export processor. The page returns Page1Destination as its
 * previous page, returns no next page, and CanProceed always returns true.
 */
using System;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.ReportOutput;
using WelmeLio.Core.Forms.Dialogs.Wizard;

namespace WelmeLio.Core.DynamicTable.GUI.Wizards.ExportWizard
{
    public partial class Page33ConfigXml : UserControl, IWizardPage
    {
        public Page33ConfigXml()
        {
            InitializeComponent();
            InitialiseEncodings();
            Disposed += Page33ConfigXml_Disposed;
        }

        private void Page33ConfigXml_Disposed(object sender, EventArgs e)
        {
            Disposed -= Page33ConfigXml_Disposed;
        }

        /// <summary>
        /// The checks run in a fixed order, and XmlEncoded is returned whenever none of the other
        /// three buttons is checked, including when no button is checked at all.
        /// </summary>
        public ExportProcessorXML.CellFormat DataCellFormat
        {
            get
            {
                if (rbCDATADynamic.Checked)
                    return ExportProcessorXML.CellFormat.CDATADynamic;
                if (rbCDATAAlways.Checked)
                    return ExportProcessorXML.CellFormat.CDATAAlways;
                if (rbTextDirect.Checked)
                    return ExportProcessorXML.CellFormat.DirectText;
                else
                    return ExportProcessorXML.CellFormat.XmlEncoded;
            }
            // Each button's Checked comes from its own comparison, so at most one ends up checked.
            // A value matching none of the four clears every button, and the getter then reads
            // XmlEncoded.
            set
            {
                rbXmlEncoding.Checked = value == ExportProcessorXML.CellFormat.XmlEncoded;
                rbCDATADynamic.Checked = value == ExportProcessorXML.CellFormat.CDATADynamic;
                rbCDATAAlways.Checked = value == ExportProcessorXML.CellFormat.CDATAAlways;
                rbTextDirect.Checked = value == ExportProcessorXML.CellFormat.DirectText;
            }
        }

        /// <summary>
        /// The format is read from the buttons when this is called, so later changes on the page do
        /// not reach a processor that has already been created.
        /// </summary>
        public IExportProcessor CreateProcessor(IExportTextStorage exportStorage)
        {
            return new ExportProcessorXML(exportStorage)
                   {
                       DataCellFormat = DataCellFormat
                   };
        }

        #region IWizardPage Members

        public int PageID
        {
            get { return 33; }
        }

        public bool Persist
        {
            get { return false; }
        }

        public Type GetPreviousPage()
        {
            return typeof (Page1Destination);
        }

        public bool CanProceed()
        {
            return true;
        }

        public Type GetNextPage()
        {
            return null;
        }

        public string GetTitle()
        {
            return "Final Step - Select File Options";
        }

        public string MakeProse()
        {
            return "Change any file options (if needed) below.";
        }

        /// <summary>
        /// Settings are found through ParentForm rather than the wizardDialog argument, so nothing
        /// is restored unless the page already sits on a FormExportWizard. XmlEncoded is passed as
        /// the default value.
        /// </summary>
        public void OnInitialise(WizardDialogBase wizardDialog)
        {
            if (WizardForm != null && WizardForm.Settings != null)
            {
                DataCellFormat = WizardForm.Settings.GetValue("XmlEncoding", ExportProcessorXML.CellFormat.XmlEncoded);
            }
        }

        public void OnShow(WizardDialogBase wizardDialog)
        {
        }

        public void OnHide(WizardDialogBase wizardDialog)
        {
        }

        /// <summary>
        /// Saving goes through the wizardDialog argument cast to FormExportWizard, while
        /// OnInitialise goes through ParentForm.
        /// </summary>
        public void OnDestroy(WizardDialogBase wizardDialog)
        {
            var wizard = wizardDialog as FormExportWizard;
            if (wizard != null && wizard.Settings != null)
            {
                wizard.Settings["XmlEncoding"] = DataCellFormat;
            }
        }

        #endregion

        private void Page33ConfigXml_Load(object sender, EventArgs e)
        {
        }

        private FormExportWizard WizardForm
        {
            get { return ParentForm as FormExportWizard; }
        }

        /// <summary>
        /// Each radio button is tagged with the CellFormat value it stands for.
        /// </summary>
        private void InitialiseEncodings()
        {
            rbXmlEncoding.Tag = ExportProcessorXML.CellFormat.XmlEncoded;
            rbCDATADynamic.Tag = ExportProcessorXML.CellFormat.CDATADynamic;
            rbCDATAAlways.Tag = ExportProcessorXML.CellFormat.CDATAAlways;
            rbTextDirect.Tag = ExportProcessorXML.CellFormat.DirectText;
        }
    }
}
