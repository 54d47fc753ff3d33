/*
 * Starts an online check through ExecutionContextForm.Current when the form loads and on Re-try,
 * runs a spinner while the check is pending, and handles the reply in CallBack_LicenseChecked. A
 * reply is accepted only when its status matches, AddCertificate accepts its token, and that token
 * covers every full licence. Success refreshes the licence state and closes with OK. Cancel asks
 * the context to stop the check before closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Forms.Controls;
using WelmeLio.ApplicationCore.Forms.Extensions;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;

namespace WelmeLio.ApplicationCore.Forms.Dialogs
{
    /// <summary>
    /// Checks the full licences online: a reply whose execution token covers them all is installed
    /// and closes the dialog; otherwise the reason is shown and the check can be tried again.
    /// </summary>
    public class LicenseCheck : Form
    {
        private readonly Label lblMessage = new Label();
        private readonly LoadingCircle loadingCircle = new LoadingCircle();
        private readonly Button btnRetry = new Button();
        private readonly Button btnClose = new Button();

        public LicenseCheck()
        {
            SuspendLayout();
            lblMessage.Location = new Point(12, 12);
            lblMessage.Size = new Size(300, 48);
            lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblMessage.TextAlign = ContentAlignment.MiddleLeft;

            loadingCircle.Location = new Point(320, 20);
            loadingCircle.Size = new Size(32, 32);
            loadingCircle.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            loadingCircle.Color = Color.ForestGreen;
            // The preset is set after Color; presets change only the shape, so the green colour is
            // kept.
            loadingCircle.StylePreset = LoadingCircle.StylePresets.IE7;

            btnRetry.Text = "Re-try";
            btnRetry.Location = new Point(196, 72);
            btnRetry.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnRetry.Click += btnRetry_Click;

            btnClose.Text = "Cancel";
            btnClose.Location = new Point(277, 72);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            // This button is also the CancelButton, so Esc runs this handler too. It calls
            // CancelLicenseCheck even after the label has changed to Done.
            btnClose.Click += btnClose_Click;

            ClientSize = new Size(364, 107);
            Controls.AddRange(new Control[] { lblMessage, loadingCircle, btnRetry, btnClose });
            CancelButton = btnClose;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "License Check";
            Load += LicenseCheck_Load;
            ResumeLayout(false);
        }

        private void LicenseCheck_Load(object sender, EventArgs e)
        {
            Text = ExecutionContextForm.Current.ProductName + " - License Check";
            // Starting on Load rather than in the constructor means the window handle already
            // exists when the callback uses InvokeRequired and BeginInvoke.
            StartCheck();
        }

        private void btnRetry_Click(object sender, EventArgs e)
        {
            StartCheck();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            ExecutionContextForm.Current.CancelLicenseCheck();
            Close();
        }

        private void StartCheck()
        {
            // False when there are no full licences to check, so the server is never asked.
            if (ExecutionContextForm.Current.StartLicenseCheck(CallBack_LicenseChecked))
            {
                lblMessage.Text = "Validating license for " + ExecutionContextForm.Current.ProductName + "...";
                UpdateGUI(true);
            }
            else
            {
                lblMessage.Text = "There are no licenses that need checking.";
                UpdateGUI(false);
            }
        }

        /// <summary>
        /// While checking, the spinner runs, Re-try is disabled so a second check cannot start, and
        /// the close button reads Cancel. Otherwise the spinner is hidden and the button reads
        /// Done.
        /// </summary>
        private void UpdateGUI(bool bChecking)
        {
            loadingCircle.Visible = bChecking;
            loadingCircle.Active = bChecking;
            btnRetry.Enabled = !bChecking;
            btnClose.Text = bChecking ? "Cancel" : "Done";
        }

        /// <summary>
        /// Called on the task's thread; the reply is handled on the forms thread.
        /// </summary>
        private void CallBack_LicenseChecked(LicenseCheckResponse licenseCheckResponse)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues this same method on the forms thread and returns at once, so
                // the calling thread is not blocked.
                BeginInvoke(new Action<LicenseCheckResponse>(CallBack_LicenseChecked), licenseCheckResponse);
                return;
            }
            // A reply that arrives after the dialog was closed is dropped.
            if (IsDisposed)
            {
                return;
            }

            bool bSuccess = false;
            string strMessage;
            try
            {
                // Only a status equal to this exact literal counts as success. A null response or
                // any other status is reported as a failed remote call.
                if (licenseCheckResponse?.StatusCode == "SUCESS")
                {
                    if (!string.IsNullOrWhiteSpace(licenseCheckResponse.ExecutionToken))
                    {
                        // AddCertificate returns null for a token it cannot accept. Any exception
                        // from it or from CoversAll is logged and replaced by the generic message
                        // below.
                        ExecutionToken executionToken = ExecutionContextForm.Current.ExecutionTokens.AddCertificate(licenseCheckResponse.ExecutionToken);
                        // For example, with two full licences, a token that covers only one gives
                        // the "Insufficient tokens" message and leaves the dialog open for Re-try.
                        if (executionToken == null)
                            strMessage = "An invalid token was returned.";
                        else if (executionToken.CoversAll(ExecutionContextForm.Current.Licenses.FullLicenses()))
                        {
                            bSuccess = true;
                            strMessage = "License(s) checked.";
                        }
                        else
                            strMessage = "Insufficient tokens were returned - please try again.";
                    }
                    else
                        strMessage = "No token was returned.";
                }
                else
                    strMessage = "The remote call failed - please try again later.";
            }
            catch (Exception x)
            {
                AppLog.Output.WriteError("Online License check", "Online License Check", x);
                strMessage = "Unable to check at this time - please try again later.";
            }

            // The spinner stops and Re-try is re-enabled whatever the outcome; on failure the
            // dialog stays open and shows the reason.
            UpdateGUI(false);
            if (bSuccess)
            {
                // The licence state is refreshed before closing, so the caller sees the new state
                // once ShowDialog returns OK.
                ExecutionContextForm.Current.RefreshLicenseState();
                DialogResult = DialogResult.OK;
                Close();
            }
            else
                lblMessage.Text = strMessage;
        }
    }
}
