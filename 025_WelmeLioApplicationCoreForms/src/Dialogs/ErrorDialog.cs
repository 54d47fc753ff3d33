/*
 * Lays out its controls in code and fills the title and error text when the form loads. On Send it
 * posts the exception, the e-mail text and the comments through ExecutionContextForm.Current under
 * ProductLicense, then closes with OK. The Close button returns Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Forms.ErrorHandlers;
using WelmeLio.ApplicationCore.Forms.Extensions;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.ApplicationCore.Forms.Dialogs
{
    /// <summary>
    /// Tells the user of an unexpected error and, when a product licence is set, lets the report
    /// be sent with a reply address and comments.
    /// </summary>
    public class ErrorDialog : Form
    {
        /// <summary>
        /// Must be non-null, because the load handler reads its type and message.
        /// </summary>
        private readonly Exception _expError;
        private readonly Label lblTitle = new Label();
        private readonly TextBox tbError = new TextBox();
        private readonly Label lblEmail = new Label();
        private readonly TextBox tbEmail = new TextBox();
        private readonly Label lblComments = new Label();
        private readonly TextBox tbComments = new TextBox();
        private readonly Button btnSend = new Button();
        private readonly Button btnClose = new Button();

        public ErrorDialog(Exception expError)
        {
            _expError = expError;

            SuspendLayout();
            lblTitle.Location = new Point(12, 9);
            lblTitle.Size = new Size(440, 36);
            lblTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            tbError.Location = new Point(12, 48);
            tbError.Size = new Size(440, 90);
            // These anchors let the error box grow with the form while the lower fields and
            // buttons stay pinned to the bottom edge.
            tbError.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbError.Multiline = true;
            tbError.ReadOnly = true;
            tbError.ScrollBars = ScrollBars.Vertical;

            lblEmail.Text = "Your e-mail address (optional):";
            lblEmail.Location = new Point(12, 146);
            lblEmail.AutoSize = true;
            lblEmail.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            tbEmail.Location = new Point(12, 164);
            tbEmail.Size = new Size(440, 20);
            tbEmail.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            lblComments.Text = "What were you doing when the error occurred?";
            lblComments.Location = new Point(12, 192);
            lblComments.AutoSize = true;
            lblComments.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            tbComments.Location = new Point(12, 210);
            tbComments.Size = new Size(440, 60);
            tbComments.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbComments.Multiline = true;

            btnSend.Text = "Send Report";
            btnSend.Size = new Size(90, 23);
            btnSend.Location = new Point(281, 280);
            btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSend.Click += btnSend_Click;

            btnClose.Text = "Close";
            btnClose.Size = new Size(75, 23);
            btnClose.Location = new Point(377, 280);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // On a modal dialog, this DialogResult closes the form with Cancel without a click
            // handler; CancelButton below makes Esc do the same.
            btnClose.DialogResult = DialogResult.Cancel;

            ClientSize = new Size(464, 315);
            Controls.AddRange(new Control[] { lblTitle, tbError, lblEmail, tbEmail, lblComments, tbComments, btnSend, btnClose });
            CancelButton = btnClose;
            MinimumSize = new Size(400, 300);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            // Text and the Send state are set on Load rather than here, so a ProductLicense
            // assigned after construction is already in place when it is read.
            Load += ErrorDialog_Load;
            ResumeLayout(false);
        }

        /// <summary>
        /// The licence the report is sent under; without one the report cannot be sent.
        /// </summary>
        public License ProductLicense { get; set; }

        private void ErrorDialog_Load(object sender, EventArgs e)
        {
            string strProductName = ExecutionContextForm.Current.ProductName;
            Text = strProductName + " Error";
            lblTitle.Text = "An unexpected error has occurred in " + strProductName + ".";
            // Only the exception's type name and message are shown, for example
            // "InvalidOperationException: <message>"; the stack trace is not.
            tbError.Text = _expError.GetType().Name + ": " + _expError.Message;
            // Send is enabled only if ProductLicense was set when the form loaded.
            btnSend.Enabled = ProductLicense != null;
        }

        /// <summary>
        /// The thank-you message is shown even when posting fails, since the failure is only logged.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // The report is built from both the exception and this dialog. Any exception from
                // building or posting it is caught and logged below.
                ExecutionContextForm.Current.PostError(ProductLicense, new ErrorReportForms(_expError, this), tbEmail.Text, tbComments.Text);
            }
            catch (Exception x)
            {
                AppLog.Output.WriteError("Send Feedback Error", "Error Report", x);
            }
            MessageBox.Show(this, "Thank you for sending the error.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // OK lets the caller of ShowDialog tell a sent report apart from a dialog that was
            // simply closed.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
