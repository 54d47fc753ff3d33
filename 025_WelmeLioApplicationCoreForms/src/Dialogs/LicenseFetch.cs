/*
 * Runs a dialog that gets an evaluation license for the running product from the shared execution
 * context, ExecutionContextForm.Current. On load, InitialiseAction reads the primary license and
 * picks one of three fixed actions. With no license the dialog only explains the problem; a
 * license with no expiry date starts an automatic fetch with no e-mail; a license with an expiry
 * date waits for an e-mail and a button click. Each fetch goes through StartFetchLicense with
 * CallBack_HaveLicense as its completion. A timer polls IsFetchingLicense so UpdateGUI can switch
 * between a spinner and a result image. The explanatory pages are built as HTML, have their tokens
 * resolved against the product and the current license, and are shown in an embedded browser that
 * passes any clicked link to the system browser.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Common.Scripting;
using WelmeLio.ApplicationCore.Forms.Extensions;
using WelmeLio.ApplicationCore.Forms.Properties;
using WelmeLio.Core.Forms.Extensions;
using WelmeLio.Core.Forms.Windows;
using WelmeLio.Core.Interfaces;
using WelmeLio.Core.Scripting;
using WelmeLio.Core.WEB;
using WelmeLio.Product.Descriptor.Online;
using ObjectTokenResolver = WelmeLio.Core.Text.Serialisation.Scripting.Resolver.TokenResolverBatch;
using TokenParser = WelmeLio.Core.Text.Serialisation.Scripting.TokenProcessor;

namespace WelmeLio.ApplicationCore.Forms.Dialogs
{
    /// <summary>
    /// The Fetch Licence Dialog
    /// </summary>
    public class LicenseFetch : Form
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseFetch"/> class.
        /// </summary>
        public LicenseFetch()
        {
            // Creates and wires all the controls. The Load handler and every UI method below rely
            // on the fields set here, so this call has to come before anything touches a control.
            InitializeComponent();

            // Supplier for text
            _vtAboutText = new TokenSupplierVersion();

            // Double buffer all the controls
            this.MakeAllDoubleBuffered();
        }

        #endregion

        #region Overridden Form Methods

        /// <summary>
        /// Loads the Form.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void FetchLicense_Load(object sender, EventArgs e)
        {
            // Use the same icon as what is currently displayed in this case
            if (this.Owner != null)
            {
                // This is done only when an owner exists. Without an owner, the form hides its
                // icon and logoPictureBox is left with no image.
                Icon = Owner.Icon;
                logoPictureBox.Image = Owner.Icon.ToBitmap();
            }
            else
                ShowIcon = false;

            // Initialise title
            Text = "Fetch License for " + _vtAboutText.Name;

            // Shows "Name - Version" from the version token supplier. Clicking this link opens the
            // current license's product URL.
            llblTitle.Text = _vtAboutText.Name + " - " + _vtAboutText.Version;

            // Initialise circle, making it circle only
            loadingCircle.Size = pbStatus.Size;
            // The size is copied from pbStatus (32x32 in the designer), so the spinner fills the
            // same space as the status image it replaces. The radii 10 and 14 leave a ring of
            // spokes around an empty centre.
            loadingCircle.InnerCircleRadius = 10;
            loadingCircle.OuterCircleRadius = 14;

            // Initialise action
            InitialiseAction();

            // Initialise dialog
            InitialiseDialog();

            // Update dialog GUI
            UpdateGUI();
        }

        #endregion

        #region Dialog Events

        /// <summary>
        /// Handles the LinkClicked event of the llblTitle control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.
        /// </param>
        private void llblTitle_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With no current license there is no product URL, so the click does nothing.
            if (_licCurrent != null)
                Functions.OpenURL(_licCurrent.ProductURL);
        }

        /// <summary>
        /// Handle special navigation "blank"
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="WebBrowserNavigatingEventArgs"/> instance containing the event data.
        /// </param>
        private void wbProse_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Setting DocumentText navigates to about:blank, whose PathAndQuery is "blank". That
            // navigation is allowed so the generated page loads. Any other navigation, such as a
            // clicked link in the page, goes to the user's default browser instead.
            if (e.Url.PathAndQuery == "blank")
                e.Cancel = false;
            else
            {
                // Open in default browser of the user machine
                Functions.OpenURL(e.Url.ToString());

                // Cancelling keeps the generated page in the embedded browser after the link has
                // been handed off.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Updates the GUI if the e-mail address changes.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void tbEmail_TextChanged(object sender, EventArgs e)
        {
            // In Renew mode this re-evaluates btnAction.Enabled, which needs a non-empty e-mail
            // address.
            UpdateGUI();
        }

        /// <summary>
        /// Opens the license add dialog if the link is clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.
        /// </param>
        private void llblEnterLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // If the add dialog returns OK and the context then has any license, this dialog
            // closes itself.
            License_ShowAdd();
        }

        /// <summary>
        /// Opens the buy license relevant website pages
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.
        /// </param>
        private void llblBuyLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With a license, the link goes to the license's "Download" product link. Without one,
            // it falls back to the company web address from a fresh product token supplier.
            if (_licCurrent != null)
                Functions.OpenURL(_licCurrent.MakeProductLink("Download"));
            else
            {
                var vtSupplier = new TokenSupplierProduct(ExecutionContextForm.Current);
                Functions.OpenURL(vtSupplier.CompanyWEBAddress);
            }
        }

        #endregion

        #region Timer Events

        /// <summary>
        /// Updates the GUI and stops the timer if not fetching
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void timUpdate_Tick(object sender, EventArgs e)
        {
            // Refreshing before the check means the tick on which fetching ends still shows the
            // final state. The timer then turns itself off. CallBack_HaveLicense turns it back on
            // after each result, so one more tick always refreshes the display.
            UpdateGUI();

            timUpdate.Enabled = ExecutionContextForm.Current.IsFetchingLicense();
        }

        #endregion

        #region Button Events

        /// <summary>
        /// Closes this form.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Called whether or not a fetch is running, because once idle this same button reads
            // "Close". The button is also the form's CancelButton, so Escape comes through here
            // too.
            ExecutionContextForm.Current.CancelFetchLicense();

            Close();
        }

        /// <summary>
        /// Starts or Restarts the fetch of a license.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void btnAction_Click(object sender, EventArgs e)
        {
            // Only Initial and Renew start a fetch. In NoLicense mode, UpdateGUI hides this
            // button, so that action has no case here.
            switch (_licenseAction)
            {
                // Retrying in Initial mode sends an empty e-mail, the same as the automatic start
                // in InitialiseDialog. The status text is token-resolved before it is shown.
                case LicenseAction.Initial:
                    {
                        // Prepare to retry
                        UpdateStatusMessage("Fetching evaluation license");

                        // Start off download of fetch license
                        ExecutionContextForm.Current.StartFetchLicense(string.Empty, CallBack_HaveLicense);

                        // Start timer to monitor progress
                        timUpdate.Enabled = true;
                        break;
                    }

                // Renew sends the typed address. UpdateGUI keeps the button disabled while tbEmail
                // is empty. If the server returns no certificate and no error, the callback tells
                // the user to check this address.
                case LicenseAction.Renew:
                    {
                        // Prepare to retry
                        UpdateStatusMessage("Renewing evaluation license");

                        // Start off download of fetch license
                        ExecutionContextForm.Current.StartFetchLicense(tbEmail.Text, CallBack_HaveLicense);

                        // Start timer to monitor progress
                        timUpdate.Enabled = true;
                        break;
                    }
            } // Switch

            // Switches to the spinner and the "Cancel" caption at once, instead of waiting for the
            // first timer tick.
            UpdateGUI();
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Set once in InitialiseAction and never changed afterwards. It selects the branch taken
        /// in InitialiseDialog, UpdateGUI and btnAction_Click.
        /// </summary>
        private LicenseAction _licenseAction;                     // Indicates what action is appropriate
        /// <summary>
        /// Only the callback's error branch increments this. Any value above zero makes UpdateGUI
        /// show "Re-try".
        /// </summary>
        private int _intErrorCount;                               // Counts the number of errors
        /// <summary>
        /// Set by both success branches of the callback and never cleared.
        /// </summary>
        private bool _bSucessFetch;                               // Incidates if we were suceessful in fetching a new license
        /// <summary>
        /// Re-read from the context after a fetched certificate is installed and after the add
        /// dialog succeeds. When it is not null, Text_MakeProcessor adds it as a token source.
        /// </summary>
        private License _licCurrent;                               // Current license
        /// <summary>
        /// Supplies the Name and Version used for the window title and the title link.
        /// </summary>
        private readonly TokenSupplierVersion _vtAboutText;       // Provides String Tokens for About Text

        #endregion

        #region View Explicit Actions

        /// <summary>
        /// Initialises the action.
        /// </summary>
        private void InitialiseAction()
        {
            // Mapping: null gives NoLicense. A license with a null DateExpires gives Initial
            // (automatic fetch). Any expiry date gives Renew (an e-mail is needed).
            _licCurrent = ExecutionContextForm.Current.PrimaryLicense;

            _licenseAction = LicenseAction.NoLicense;
            if (_licCurrent != null)
            {
                if (_licCurrent.DateExpires == null)
                    _licenseAction = LicenseAction.Initial;
                else
                    _licenseAction = LicenseAction.Renew;
            }
        }

        /// <summary>
        /// Initialises the dialog.
        /// </summary>
        private void InitialiseDialog()
        {
            // Runs once, from Load, after InitialiseAction. The Initial case starts fetching
            // straight away with no user input.
            switch (_licenseAction)
            {
                // Both the e-mail row and the progress row collapse. Only the explanation page and
                // the Enter/Buy license links remain, and UpdateGUI hides the action button.
                case LicenseAction.NoLicense:
                    {
                        // Hide email fields
                        UpdateGUI_ShowEmail(false);

                        // Hide progress fields
                        UpdateGUI_ShowProgress(false);

                        // Show the explanatory text
                        Text_ShowInitial_NoLicense();
                        break;
                    }

                // The e-mail row collapses but the progress row stays, so the status label and
                // spinner show the automatic fetch.
                case LicenseAction.Initial:
                    {
                        // Hide email fields
                        UpdateGUI_ShowEmail(false);

                        // Show the initial text
                        Text_ShowInitial_Download(false);

                        // Prepare to retry
                        UpdateStatusMessage("Fetching evaluation license");

                        // Start off download of fetch license
                        ExecutionContextForm.Current.StartFetchLicense(string.Empty, CallBack_HaveLicense);

                        // Start timer to monitor progress
                        timUpdate.Enabled = true;
                        break;
                    }

                // Both rows stay visible. Nothing is fetched until the user enters an address and
                // clicks the action button.
                case LicenseAction.Renew:
                    {
                        // Show the explanatory text
                        Text_ShowInitial_Download(true);

                        break;
                    }
            } // Switch

        }

        /// <summary>
        /// Updates the GUI to reflect state
        /// </summary>
        private void UpdateGUI()
        {
            // Called from Load, every timer tick, every e-mail edit and every action click. It
            // rebuilds the button state and the progress display from the fields and the context's
            // current fetching state.
            switch (_licenseAction)
            {
                case LicenseAction.NoLicense:
                    {
                        btnAction.Visible = false;
                        break;
                    }

                // In Initial mode, the license links and a "Re-try" button appear only after an
                // error. While the first fetch runs, and after a success, the button stays hidden.
                case LicenseAction.Initial:
                    {
                        // Has an error occured?
                        if (_intErrorCount > 0)
                        {
                            // Show extra GUI
                            UpdateGUI_ShowLicense(true);

                            // Change GUI to fetch
                            btnAction.Text = "Re-try";

                            // Always visible to allow retry and change email
                            btnAction.Visible = true;
                        }
                        else
                        {
                            // Hide extra GUI
                            UpdateGUI_ShowLicense(false);

                            // Hide button
                            btnAction.Visible = false;
                        }
                        break;
                    }

                // In Renew mode the button is always visible. It reads "Re-try" after any error
                // and "Get License" otherwise. The license links end up shown in both branches.
                case LicenseAction.Renew:
                    {
                        // Has an error occured?
                        if (_intErrorCount > 0)
                        {
                            // Change GUI to retry
                            btnAction.Text = "Re-try";
                        }
                        else
                        {
                            // Show extra GUI
                            UpdateGUI_ShowLicense(_bSucessFetch);

                            // Change GUI to fetch
                            btnAction.Text = "Get License";
                        }

                        // Show extra GUI
                        UpdateGUI_ShowLicense(true);

                        // Always visible to allow retry and change email
                        btnAction.Visible = true;

                        // Enable only when there is something to do
                        btnAction.Enabled = !(string.IsNullOrEmpty(tbEmail.Text));
                        break;
                    }
            } // Switch

            // Update progress
            if (ExecutionContextForm.Current.IsFetchingLicense())
            {
                // The spinner takes pbStatus's place while a fetch runs. When idle, pbStatus shows
                // whatever tick or cross image the callback last set, and the button reads
                // "Close".
                pbStatus.Visible = false;
                loadingCircle.Visible = true;
                loadingCircle.Active = true;
                btnCancel.Text = "Cancel";
            }
            else
            {
                pbStatus.Visible = true;
                loadingCircle.Visible = false;
                loadingCircle.Active = false;
                btnCancel.Text = "Close";
            }
        }

        /// <summary>
        /// Hides or shows the email rows
        /// </summary>
        /// <param name="bShow">
        /// If set to <c>true</c> [b show].
        /// </param>
        private void UpdateGUI_ShowEmail(bool bShow)
        {
            // Hide email fields
            lblEmail.Visible = bShow;
            // Row 3 holds lblEmail and tbEmail. An absolute height of 0 collapses the row so the
            // other rows take its space, and AutoSize restores it. The index must match the
            // designer's row order.
            tbEmail.Visible = bShow;

            // Change layout so thay are hidden and don't occupty space
            tableLayoutPanel.RowStyles[3] = bShow ? new RowStyle(SizeType.AutoSize) : new RowStyle(SizeType.Absolute, 0);
        }

        /// <summary>
        /// Hides or shows the progress rows
        /// </summary>
        /// <param name="bShow">
        /// if set to <c>true</c> [b show].
        /// </param>
        private void UpdateGUI_ShowProgress(bool bShow)
        {
            // Hide progress fields
            lblStatus.Visible = bShow;
            // Row 4 holds lblStatus, pbStatus and loadingCircle. It is collapsed the same way as
            // the e-mail row.
            pbStatus.Visible = bShow;
            loadingCircle.Visible = bShow;

            // Change layout so thay are hidden and don't occupty space
            tableLayoutPanel.RowStyles[4] = bShow ? new RowStyle(SizeType.AutoSize) : new RowStyle(SizeType.Absolute, 0);
        }

        /// <summary>
        /// Hides or shows the license rows
        /// </summary>
        /// <param name="bShow">
        /// If set to <c>true</c> [b show].
        /// </param>
        private void UpdateGUI_ShowLicense(bool bShow)
        {
            // Show license fields label
            llblEnterLicense.Visible = bShow;
            // Both links sit inside pnlAddLicense. Only the links are toggled; the panel stays
            // visible.
            llblBuyLicense.Visible = bShow;
        }

        /// <summary>
        /// Updates the status message.
        /// </summary>
        /// <param name="strMessage">
        /// The message.
        /// </param>
        private void UpdateStatusMessage(string strMessage)
        {
            // Resolve string tokens
            TokenParser vtProcessor = Text_MakeProcessor();
            // Tokens such as <%ProductAnchor%> are filled from the product supplier and, when
            // present, the current license. "#Missing#" is passed as the fallback text.
            string strMessageResolved = vtProcessor.ResolveStringTokens(strMessage, "#Missing#");

            // Update label
            lblStatus.Text = strMessageResolved;
        }

        #endregion

        #region Background Worker Callback

        /// <summary>
        /// Method called upon completion of the asynchronous fetch task
        /// </summary>
        /// <param name="fetchLicenseResponse">
        /// The fetch license response.
        /// </param>
        private void CallBack_HaveLicense(FetchLicenseResponse fetchLicenseResponse)
        {
            // Ensure correct thread
            if (InvokeRequired)
            {
                // The fetch may finish on another thread. Invoke re-runs this method on the UI
                // thread and blocks until it returns. The return then stops the original call from
                // touching controls.
                Invoke(new Action<FetchLicenseResponse>(CallBack_HaveLicense), fetchLicenseResponse);

                return;
            }

            // License was returned?
            if (!string.IsNullOrEmpty(fetchLicenseResponse.License))
            {
                // Install license
                ExecutionContextForm.Current.Licenses.AddCertificate(fetchLicenseResponse.License);
                // The primary license is read again after the certificate is added, so the title
                // link, the buy link and the later token pages use the new license.
                _licCurrent = ExecutionContextForm.Current.PrimaryLicense;

                lblStatus.Text = @"License installed";
                // This image only becomes visible once fetching ends and UpdateGUI hides the
                // spinner.
                pbStatus.Image = Resources.Tick;

                // Set extra action text
                Text_ShowComplete_GotLicense(false);

                // Set flags
                _bSucessFetch = true;
            }
            // Error message returned?
            else if (!string.IsNullOrEmpty(fetchLicenseResponse.ErrorMessage))
            {
                // Reached only when no certificate came back and an error message is non-empty. A
                // certificate always takes priority over an error.
                lblStatus.Text = @"Unable to fetch license";
                pbStatus.Image = Resources.Cross;
                // Raising the count turns the action button into "Re-try" on the next UpdateGUI.
                _intErrorCount++;

                // Set extra action text
                Text_ShowComplete_Error();
            }
            else
            {
                // No certificate and no error: the license is treated as having been e-mailed to
                // tbEmail.Text, and the page lists the steps to paste it in.
                lblStatus.Text = @"License sent";
                pbStatus.Image = Resources.Tick;

                // Set extra action text
                Text_ShowComplete_GotLicense(true);

                // Set flags
                _bSucessFetch = true;
            }

            // in case continues
            timUpdate.Enabled = true;
        }

        #endregion

        #region Internal Implementation

        /// <summary>
        /// Enumerates cases
        /// </summary>
        private enum LicenseAction
        {
            /// <summary>
            /// Chosen in InitialiseAction from the primary license and fixed for the life of the
            /// dialog.
            /// </summary>
            NoLicense,
            Initial,
            Renew,
        }

        #region Dialogs

        /// <summary>
        /// Shows the add license dialog
        /// </summary>
        private void License_ShowAdd()
        {
            // Just create
            var dlgLicense = new AddLicenseDialog();

            // Show show as if were an authorization dialog
            if (dlgLicense.ShowDialog(this) == DialogResult.OK)
            {
                // The primary license is read again. The dialog closes only if the context now has
                // any license; otherwise it stays open.
                _licCurrent = ExecutionContextForm.Current.PrimaryLicense;

                // Our job is done here - but no other licenses (i.e. trial) will be shown
                if (ExecutionContextForm.Current.HasAnyLicense())
                    Close();
            }
        }

        #endregion

        #region Text Generators

        /// <summary>
        /// Generates a page giving information when there was no licenses
        /// </summary>
        private void Text_ShowInitial_NoLicense()
        {
            // Construct a resolver
            TokenParser vtParse = Text_MakeProcessor();

            // Build up page
            HtmlDocumentCompiler vtHtml = Text_MakeDocumentCompiler();

            // Welcome
            vtHtml.WriteTextLines(@"Thank you for evaluating <%ProductAnchor%>.", false);

            // Explanation
            vtHtml.WriteTextLines(@"Unfortunately there was a <strong><font color='red'>PROBLEM</font></strong> starting <%ProductAnchor%> - no license has been detected and <%ProductAnchor%> cannot run without at least one evaluation license.", false);

            // Solutions
            vtHtml.WriteTextLines(@"Solutions to the problem are:", false);
            // Tokens in these strings stay literal while the page is built. They are resolved only
            // at the end, on the finished body from GetBody.
            vtHtml.Output.Write(@"<ul>");
            {
                // Possibilities
                vtHtml.Output.Write(@"<Li>");
                // Refers to llblEnterLicense, which stays visible in NoLicense mode and opens
                // AddLicenseDialog.
                vtHtml.WriteTextLines(@"If you already have a license click the 'Enter License' link below to use it.", false);
                vtHtml.Output.Write(@"</Li>");

                vtHtml.Output.Write(@"<Li>");
                vtHtml.WriteTextLines(@"Install <%ProductAnchor%> again - this will install an evaluation license. An install file can be downloaded from <%CompanyAnchor%>.", false);
                vtHtml.Output.Write(@"</Li>");

                // Link to website
                vtHtml.Output.Write(@"<Li>");
                vtHtml.WriteTextLines(@"Visit <%CompanyAnchor%> to acquire either a full, or evaluation license.", false);
                vtHtml.Output.Write(@"</Li>");
            }
            vtHtml.Output.Write(@"</ul>");

            // Update text
            wbProse.DocumentText = vtParse.ResolveStringTokens(vtHtml.GetBody(true), "#Missing#");
        }

        /// <summary>
        /// Generates a page explaining email and starting donwload
        /// </summary>
        private void Text_ShowInitial_Download(bool bRenew)
        {
            // Construct a resolver
            TokenParser vtParse = Text_MakeProcessor();

            // Build up page
            HtmlDocumentCompiler vtHtml = Text_MakeDocumentCompiler();

            // Welcome
            vtHtml.WriteTextLines(@"Thank you for evaluating <%ProductAnchor%>.", false);

            // Initial or renew
            if (bRenew == false)
                vtHtml.WriteTextLines(@"A <strong><font color='red'>free</font></strong> evaluation license is being automatically downloaded. This should not take more than a few seconds.", false);
            else
            {
                // The button name quoted here matches the text UpdateGUI gives btnAction in Renew
                // mode when there has been no error.
                vtHtml.WriteTextLines(@"The current evaluation period has expired. To continue evaluating <%ProductAnchor%> please fill in the e-mail address below and click 'Get License' to have a new <strong><font color='red'>free</font></strong> license sent to you.", false);
                vtHtml.WriteTextLines(@"After the license has been renewed <%ProductAnchor%> will continue to operate as normal.", false);
                vtHtml.WriteTextLines(@"If you like <%ProductAnchor%> you can also <strong><font color='green'>buy a license</font></strong> from <%CompanyAnchor%>.", false);
            }

            // Update text
            wbProse.DocumentText = vtParse.ResolveStringTokens(vtHtml.GetBody(true), "#Missing#");
        }

        /// <summary>
        /// Generates a page telling the user they successfully got a license
        /// </summary>
        private void Text_ShowComplete_GotLicense(bool bRenew)
        {
            // Construct a resolver
            TokenParser vtParse = Text_MakeProcessor();

            // Build up page
            HtmlDocumentCompiler vtHtml = Text_MakeDocumentCompiler();

            // Initial or renew
            if (bRenew == false)
                vtHtml.WriteTextLines(@"Your free evaluation license for <%ProductAnchor%> has been downloaded and installed. Please click 'Close' to continue.", false);
            else
            {
                // Echoes the address from tbEmail, the same value btnAction_Click passed to
                // StartFetchLicense for the renewal.
                vtHtml.WriteTextLines(@"Your renewed evaluation license has been sent to '" + tbEmail.Text + @"'. Please follow the steps below to use it:", false);

                vtHtml.Output.Write(@"<Ul>");
                {
                    // Locate email
                    vtHtml.Output.Write(@"<Li>");
                    vtHtml.WriteTextLines(@"Locate the email in your e-mail inbox.", false);
                    vtHtml.Output.Write(@"</Li>");

                    // Next step
                    vtHtml.Output.Write(@"<Li>");
                    vtHtml.WriteTextLines(@"Copy the new license from the e-mail.", false);
                    vtHtml.Output.Write(@"</Li>");

                    // Next step
                    vtHtml.Output.Write(@"<Li>");
                    // Points to llblEnterLicense, which UpdateGUI shows in Renew mode.
                    vtHtml.WriteTextLines(@"Clicking the 'Enter License' link below.", false);
                    vtHtml.Output.Write(@"</Li>");

                    // Next step
                    vtHtml.Output.Write(@"<Li>");
                    vtHtml.WriteTextLines(@"Paste the license into the 'Enter Application License' window.", false);
                    vtHtml.Output.Write(@"</Li>");
                }
                vtHtml.Output.Write(@"</Ul>");
            }

            // Update text
            wbProse.DocumentText = vtParse.ResolveStringTokens(vtHtml.GetBody(true), "#Missing#");
        }

        /// <summary>
        /// Generates a page telling the user something is wrong
        /// </summary>
        private void Text_ShowComplete_Error()
        {
            // Construct a resolver
            TokenParser vtParse = Text_MakeProcessor();

            // Build up page
            HtmlDocumentCompiler vtHtml = Text_MakeDocumentCompiler();

            // Explanation
            vtHtml.WriteTextLines(@"Unfortunately an error occurred fetching your license. This is usually caused by firewalls or other obstructions to the Internet. Please consider the following suggestions:", false);

            vtHtml.Output.Write(@"<Ul>");
            {
                vtHtml.Output.Write(@"<Li>");
                vtHtml.WriteTextLines(@"Remove the obstructions to the Internet (turn off firewalls etc.).", false);
                vtHtml.Output.Write(@"</Li>");

                vtHtml.Output.Write(@"<Li>");

                vtHtml.Output.Write(@"<p>");
                // The href is itself a token, resolved with the rest of the page. Clicking it goes
                // through wbProse_Navigating, which opens the address in the default browser.
                vtHtml.Output.Write("Contact us by clicking <a href=\"<%MakeSiteURL('AboutUs/Contact.aspx')%>\">here</a> and we will send you a license.");
                vtHtml.Output.Write(@"<p>");

                vtHtml.Output.Write(@"</Li>");
            }
            vtHtml.Output.Write(@"</Ul>");

            // Update text
            wbProse.DocumentText = vtParse.ResolveStringTokens(vtHtml.GetBody(true), "#Missing#");
        }

        /// <summary>
        /// Makes a token parser with standard objects
        /// </summary>
        /// <returns>
        /// the token parser
        /// </returns>
        private TokenParser Text_MakeProcessor()
        {
            // Construct a resolver
            var vtResolver = new ObjectTokenResolver();
            // A new resolver is built for each page, so each page picks up whatever _licCurrent
            // holds at that moment.
            var vtParse = new TokenParser(vtResolver);

            // Constant tokens
            vtResolver.Add(new TokenSupplierProduct(ExecutionContextForm.Current));

            // Without a license, only product tokens can resolve. License tokens then get the
            // "#Missing#" fallback passed by each caller.
            if (_licCurrent != null)
                vtResolver.Add(_licCurrent);

            return vtParse;
        }

        /// <summary>
        /// Makes a document with standard attributes
        /// </summary>
        /// <returns>
        /// the document
        /// </returns>
        private HtmlDocumentCompiler Text_MakeDocumentCompiler()
        {
            // Build up prose
            var vtHtml = new HtmlDocumentCompiler();
            // Uses the form background colour and the status label font, so the HTML page matches
            // the surrounding controls.
            vtHtml.BackgroundColor = BackColor;
            vtHtml.PageBorder = 0;
            vtHtml.TextFont = lblStatus.Font;
            return vtHtml;
        }

        #endregion

        #endregion

        #region Designer generated methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns toolTip and timUpdate, so disposing it also stops and
            // releases the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Button btnAction;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.WebBrowser wbProse;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox tbEmail;
        private System.Windows.Forms.Panel pnlAddLicense;
        private System.Windows.Forms.LinkLabel llblBuyLicense;
        private System.Windows.Forms.LinkLabel llblEnterLicense;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.PictureBox pbStatus;
        /// <summary>
        /// Shares table row 4 with pbStatus. UpdateGUI makes only one of the two visible at a time.
        /// </summary>
        private Controls.LoadingCircle loadingCircle;
        /// <summary>
        /// A WinForms Timer starts disabled. Only the fetch starts and CallBack_HaveLicense enable
        /// it, and its own Tick handler disables it.
        /// </summary>
        private System.Windows.Forms.Timer timUpdate;
        private System.Windows.Forms.LinkLabel llblTitle;

        /// <summary>
        /// Builds a 6-row, 5-column table: row 0 title, row 2 logo and browser, row 3 e-mail, row 4
        /// status, row 5 link panel. The two buttons sit outside the table, anchored to the bottom
        /// right. UpdateGUI_ShowEmail and UpdateGUI_ShowProgress replace the styles of rows 3 and 4
        /// by index.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pbStatus = new System.Windows.Forms.PictureBox();
            this.llblTitle = new System.Windows.Forms.LinkLabel();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.pnlAddLicense = new System.Windows.Forms.Panel();
            this.llblBuyLicense = new System.Windows.Forms.LinkLabel();
            this.llblEnterLicense = new System.Windows.Forms.LinkLabel();
            this.wbProse = new System.Windows.Forms.WebBrowser();
            this.lblStatus = new System.Windows.Forms.Label();
            this.tbEmail = new System.Windows.Forms.TextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.btnAction = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnCancel = new System.Windows.Forms.Button();
            this.timUpdate = new System.Windows.Forms.Timer(this.components);
            this.loadingCircle = new WelmeLio.ApplicationCore.Forms.Controls.LoadingCircle();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.pnlAddLicense.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.pbStatus, 3, 4);
            this.tableLayoutPanel.Controls.Add(this.loadingCircle, 4, 4);
            this.tableLayoutPanel.Controls.Add(this.llblTitle, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.logoPictureBox, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.pnlAddLicense, 1, 5);
            this.tableLayoutPanel.Controls.Add(this.wbProse, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.lblStatus, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.tbEmail, 2, 3);
            this.tableLayoutPanel.Controls.Add(this.lblEmail, 1, 3);
            this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 6;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(460, 359);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // pbStatus
            // 
            this.pbStatus.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.pbStatus.Location = new System.Drawing.Point(387, 280);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(32, 32);
            this.pbStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbStatus.TabIndex = 13;
            this.pbStatus.TabStop = false;
            // 
            // llblTitle
            // 
            this.llblTitle.AutoSize = true;
            this.llblTitle.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.SetColumnSpan(this.llblTitle, 5);
            this.llblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.llblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.llblTitle.LinkColor = System.Drawing.SystemColors.WindowText;
            this.llblTitle.Location = new System.Drawing.Point(3, 0);
            this.llblTitle.Name = "llblTitle";
            this.llblTitle.Size = new System.Drawing.Size(454, 30);
            this.llblTitle.TabIndex = 34;
            this.llblTitle.TabStop = true;
            this.llblTitle.Text = "Title";
            this.llblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip.SetToolTip(this.llblTitle, "View the product home page");
            this.llblTitle.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblTitle_LinkClicked);
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Location = new System.Drawing.Point(3, 48);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(32, 32);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.logoPictureBox.TabIndex = 12;
            this.logoPictureBox.TabStop = false;
            // 
            // pnlAddLicense
            // 
            this.tableLayoutPanel.SetColumnSpan(this.pnlAddLicense, 4);
            this.pnlAddLicense.Controls.Add(this.llblBuyLicense);
            this.pnlAddLicense.Controls.Add(this.llblEnterLicense);
            this.pnlAddLicense.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddLicense.Location = new System.Drawing.Point(83, 318);
            this.pnlAddLicense.Name = "pnlAddLicense";
            this.pnlAddLicense.Size = new System.Drawing.Size(374, 38);
            this.pnlAddLicense.TabIndex = 26;
            // 
            // llblBuyLicense
            // 
            this.llblBuyLicense.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.llblBuyLicense.AutoSize = true;
            this.llblBuyLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.llblBuyLicense.Location = new System.Drawing.Point(249, 7);
            this.llblBuyLicense.Name = "llblBuyLicense";
            this.llblBuyLicense.Size = new System.Drawing.Size(95, 20);
            this.llblBuyLicense.TabIndex = 1;
            this.llblBuyLicense.TabStop = true;
            this.llblBuyLicense.Text = "Buy License";
            this.llblBuyLicense.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblBuyLicense.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblBuyLicense_LinkClicked);
            // 
            // llblEnterLicense
            // 
            this.llblEnterLicense.AutoSize = true;
            this.llblEnterLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.llblEnterLicense.Location = new System.Drawing.Point(30, 7);
            this.llblEnterLicense.Name = "llblEnterLicense";
            this.llblEnterLicense.Size = new System.Drawing.Size(107, 20);
            this.llblEnterLicense.TabIndex = 0;
            this.llblEnterLicense.TabStop = true;
            this.llblEnterLicense.Text = "Enter License";
            this.llblEnterLicense.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llblEnterLicense.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblEnterLicense_LinkClicked);
            // 
            // wbProse
            // 
            this.tableLayoutPanel.SetColumnSpan(this.wbProse, 4);
            this.wbProse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbProse.Location = new System.Drawing.Point(83, 48);
            this.wbProse.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbProse.Name = "wbProse";
            this.wbProse.ScrollBarsEnabled = false;
            this.wbProse.Size = new System.Drawing.Size(374, 194);
            this.wbProse.TabIndex = 32;
            this.wbProse.TabStop = false;
            this.wbProse.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.wbProse_Navigating);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.tableLayoutPanel.SetColumnSpan(this.lblStatus, 2);
            this.lblStatus.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblStatus.Location = new System.Drawing.Point(83, 277);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(298, 38);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbEmail
            // 
            this.tableLayoutPanel.SetColumnSpan(this.tbEmail, 3);
            this.tbEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tbEmail.Location = new System.Drawing.Point(207, 248);
            this.tbEmail.Name = "tbEmail";
            this.tbEmail.Size = new System.Drawing.Size(250, 26);
            this.tbEmail.TabIndex = 27;
            this.tbEmail.TextChanged += new System.EventHandler(this.tbEmail_TextChanged);
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblEmail.Location = new System.Drawing.Point(83, 245);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(118, 32);
            this.lblEmail.TabIndex = 28;
            this.lblEmail.Text = "E-mail address:";
            this.lblEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnAction
            // 
            this.btnAction.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnAction.Location = new System.Drawing.Point(316, 377);
            this.btnAction.Name = "btnAction";
            this.btnAction.Size = new System.Drawing.Size(75, 23);
            this.btnAction.TabIndex = 24;
            this.btnAction.Text = "&OK";
            this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(397, 377);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 29;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // timUpdate
            // 
            this.timUpdate.Tick += new System.EventHandler(this.timUpdate_Tick);
            // 
            // loadingCircle
            // 
            this.loadingCircle.Active = false;
            this.loadingCircle.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.loadingCircle.Color = System.Drawing.Color.ForestGreen;
            this.loadingCircle.InnerCircleRadius = 10;
            this.loadingCircle.Location = new System.Drawing.Point(425, 280);
            this.loadingCircle.Name = "loadingCircle";
            this.loadingCircle.NumberSpoke = 24;
            this.loadingCircle.OuterCircleRadius = 14;
            this.loadingCircle.RotationSpeed = 100;
            this.loadingCircle.Size = new System.Drawing.Size(32, 32);
            this.loadingCircle.SpokeThickness = 4;
            this.loadingCircle.StylePreset = WelmeLio.ApplicationCore.Forms.Controls.LoadingCircle.StylePresets.IE7;
            this.loadingCircle.TabIndex = 14;
            this.loadingCircle.Text = "loadingCircle";
            // 
            // LicenseFetch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 412);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.btnAction);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 300);
            this.Name = "LicenseFetch";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Fetch License";
            this.Load += new System.EventHandler(this.FetchLicense_Load);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.pnlAddLicense.ResumeLayout(false);
            this.pnlAddLicense.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
