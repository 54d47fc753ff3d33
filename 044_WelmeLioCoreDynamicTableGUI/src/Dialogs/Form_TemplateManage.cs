/*
 * A management dialog over saved layout files: on load it lists every *.layout file in the
 * per-user template folder by bare name, sorted, and Delete removes the chosen file after a yes/no
 * prompt and lists the folder again. The full path is rebuilt from the listed name when deleting.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WelmeLio.Core.DynamicTable.GUI.Dialogs
{
    /// <summary>
    /// Lists the column layout templates (*.layout files, see TemplateColumnCollection) in
    /// TemplatePath and lets the user delete them.
    /// </summary>
    public class Form_TemplateManage : Form
    {
        public enum FormMode
        {
            TemplatesManage
        }

        private readonly ListBox lbTemplates = new ListBox();
        private FormMode _fmMode;

        public Form_TemplateManage()
        {
            Text = "Manage Templates";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(370, 230);

            lbTemplates.SetBounds(10, 10, 250, 210);
            // Sorted keeps the names alphabetical whatever order Directory.GetFiles returns them
            // in.
            lbTemplates.Sorted = true;
            Controls.Add(lbTemplates);

            Button btnDelete = new Button { Text = "&Delete" };
            btnDelete.SetBounds(275, 10, 85, 25);
            btnDelete.Click += Delete_Click;
            Controls.Add(btnDelete);

            // Close carries DialogResult.Cancel, so it ends the dialog without a handler, and as
            // CancelButton it also answers Escape.
            Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            btnClose.SetBounds(275, 195, 85, 25);
            Controls.Add(btnClose);
            CancelButton = btnClose;
        }

        /// <summary>
        /// Folder holding the templates: DynamicTable\Templates under the user's application data.
        /// </summary>
        private static string TemplatePath
        {
            get
            {
                // Worked out anew on each use; nothing is cached or created here, so a missing
                // folder is left for the callers to handle.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DynamicTable", "Templates");
            }
        }

        public FormMode Mode
        {
            get { return _fmMode; }
            set { _fmMode = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Filling at load time rather than in the constructor lists the folder as it is when
            // the dialog is shown.
            FillTemplates();
        }

        private void FillTemplates()
        {
            lbTemplates.Items.Clear();
            // A folder that does not exist yet simply gives an empty list.
            if (Directory.Exists(TemplatePath))
            {
                foreach (string strFile in Directory.GetFiles(TemplatePath, "*.layout"))
                    lbTemplates.Items.Add(Path.GetFileNameWithoutExtension(strFile));
            }
        }

        private void Delete_Click(object sender, EventArgs e)
        {
            string strName = lbTemplates.SelectedItem as string;
            if (strName != null
                && MessageBox.Show(this, "Delete the template '" + strName + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The entry Monthly deletes Monthly.layout in TemplatePath; the list is then
                // rebuilt from disk rather than edited.
                File.Delete(Path.Combine(TemplatePath, strName + ".layout"));
                FillTemplates();
            }
        }
    }
}
