using System;

using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.Forms.Dialogs.Wizard;

namespace WelmeLio.Core.DynamicTable.GUI.Wizards.ExportWizard
{
    /// <summary>
    /// Export wizard: the destination first, then the file options. Pages keep their choices in
    /// Settings, when it is set, for the next run.
    /// </summary>
    public class FormExportWizard : WizardDialogBase
    {
        private Setting _settingLocal;

        public FormExportWizard()
        {
            Text = "Export";
        }

        public Setting Settings
        {
            get { return _settingLocal; }
            set { _settingLocal = value; }
        }

        protected override Type GetFirstPage()
        {
            return typeof(Page1Destination);
        }
    }
}
