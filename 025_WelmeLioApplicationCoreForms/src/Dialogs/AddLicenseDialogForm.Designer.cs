namespace WelmeLio.ApplicationCore.Forms.Dialogs
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using WelmeLio.Core.Forms.Extensions;
    using WelmeLio.ApplicationCore.Forms.Controls;
    using WelmeLio.ApplicationCore.Boot.Product.Licensing;
    using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
    
    public class AddLicenseDialogForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.tbCertEncoded = new System.Windows.Forms.TextBox();
            this.viewLicenseControl = new WelmeLio.ApplicationCore.Forms.Controls.ViewLicenseControl();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDone = new System.Windows.Forms.Button();
            this.btnPaste = new System.Windows.Forms.Button();
            this.tlpLicense = new System.Windows.Forms.TableLayoutPanel();
            this.lblLicenseState = new System.Windows.Forms.Label();
            this.tlpMain.SuspendLayout();
            this.tlpLicense.SuspendLayout();
            this.SuspendLayout();
            // tlpMain
            this.tlpMain.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right));
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 50F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 50F));
            this.tlpMain.Controls.Add(this.label1, 0, 0);
            this.tlpMain.Controls.Add(this.viewLicenseControl, 1, 2);
            this.tlpMain.Controls.Add(this.tlpLicense, 0, 2);
            this.tlpMain.Location = new System.Drawing.Point(12, 12);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 3;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.Absolute, 5F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.Percent, 100F));
            this.tlpMain.Size = new System.Drawing.Size(560, 297);
            this.tlpMain.TabIndex = 0;
            // label1
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.OldLace;
            this.label1.BorderStyle = BorderStyle.FixedSingle;
            this.tlpMain.SetColumnSpan(this.label1, 2);
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(3);
            this.label1.Size = new System.Drawing.Size(554, 42);
            this.label1.TabIndex = 0;
            this.label1.Text = "Copy the license certificate from the e-mail sent to you (or text file backup) " +
                "and click the \'Paste\' button below";
            this.label1.TextAlign = ContentAlignment.TopCenter;
            // tbCertEncoded
            this.tbCertEncoded.Dock = DockStyle.Fill;
            this.tbCertEncoded.Font = new System.Drawing.Font("Lucida Console", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tbCertEncoded.Location = new System.Drawing.Point(3, 3);
            this.tbCertEncoded.Multiline = true;
            this.tbCertEncoded.Name = "tbCertEncoded";
            this.tbCertEncoded.ReadOnly = true;
            this.tbCertEncoded.ScrollBars = ScrollBars.Both;
            this.tbCertEncoded.Size = new System.Drawing.Size(268, 213);
            this.tbCertEncoded.TabIndex = 5;
            this.tbCertEncoded.WordWrap = false;
            // viewLicenseControl
            this.viewLicenseControl.AutoScroll = true;
            this.viewLicenseControl.BackColor = System.Drawing.SystemColors.Control;
            this.viewLicenseControl.Dock = DockStyle.Fill;
            this.viewLicenseControl.License = null;
            this.viewLicenseControl.Location = new System.Drawing.Point(283, 50);
            this.viewLicenseControl.Name = "viewLicenseControl";
            this.viewLicenseControl.ProductCode = "";
            this.viewLicenseControl.Size = new System.Drawing.Size(274, 244);
            this.viewLicenseControl.TabIndex = 6;
            // btnCancel
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(497, 315);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // btnDone
            this.btnDone.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnDone.DialogResult = DialogResult.OK;
            this.btnDone.Location = new System.Drawing.Point(416, 315);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(75, 23);
            this.btnDone.TabIndex = 2;
            this.btnDone.Text = "Add";
            this.btnDone.UseVisualStyleBackColor = true;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // btnPaste
            this.btnPaste.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnPaste.FlatStyle = FlatStyle.Popup;
            this.btnPaste.Image = global::WelmeLio.ApplicationCore.Forms.Properties.Resources.PasteHS;
            this.btnPaste.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPaste.Location = new System.Drawing.Point(12, 315);
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(75, 23);
            this.btnPaste.TabIndex = 3;
            this.btnPaste.Text = "Paste";
            this.btnPaste.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPaste.UseVisualStyleBackColor = true;
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // tlpLicense
            this.tlpLicense.ColumnCount = 1;
            this.tlpLicense.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 100F));
            this.tlpLicense.Controls.Add(this.lblLicenseState, 0, 1);
            this.tlpLicense.Controls.Add(this.tbCertEncoded, 0, 0);
            this.tlpLicense.Dock = DockStyle.Fill;
            this.tlpLicense.Location = new System.Drawing.Point(3, 50);
            this.tlpLicense.Name = "tlpLicense";
            this.tlpLicense.RowCount = 2;
            this.tlpLicense.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.Percent, 100F));
            this.tlpLicense.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLicense.Size = new System.Drawing.Size(274, 244);
            this.tlpLicense.TabIndex = 7;
            // lblLicenseState
            this.lblLicenseState.AutoSize = true;
            this.lblLicenseState.BackColor = System.Drawing.Color.OldLace;
            this.lblLicenseState.BorderStyle = BorderStyle.FixedSingle;
            this.tlpLicense.SetColumnSpan(this.lblLicenseState, 2);
            this.lblLicenseState.Dock = DockStyle.Fill;
            this.lblLicenseState.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblLicenseState.Location = new System.Drawing.Point(3, 219);
            this.lblLicenseState.Name = "lblLicenseState";
            this.lblLicenseState.Padding = new System.Windows.Forms.Padding(3);
            this.lblLicenseState.Size = new System.Drawing.Size(268, 25);
            this.lblLicenseState.TabIndex = 6;
            this.lblLicenseState.Text = "-";
            this.lblLicenseState.TextAlign = ContentAlignment.TopCenter;
            // AddLicenseDialogForm
            this.AcceptButton = this.btnDone;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(584, 350);
            this.Controls.Add(this.btnPaste);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tlpMain);
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "AddLicenseDialogForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Enter Application License";
            this.Activated += new System.EventHandler(this.AddLicense_Activated);
            this.Load += new System.EventHandler(this.AddLicense_Load);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tlpLicense.ResumeLayout(false);
            this.tlpLicense.PerformLayout();
            this.ResumeLayout(false);
        }

        internal AddLicenseDialogForm(AddLicenseDialog addLicenseDialog)
        {
            _addLicenseDialog = addLicenseDialog;
            InitializeComponent();
            this.MakeAllDoubleBuffered(); // Double buffering eliminates a LOT of (mostly GDI) flicker.
        }

        #region public instance properties

        public License License
        {
            get { return _licCurrent; }
        }

        /// <summary>
        /// The product code to show (typically this is the app code, but may sometimes be a component code).
        /// </summary>
        /// <value>The product code to show.</value>
        public string ProductCode
        {
            get { return viewLicenseControl.ProductCode; }
            set { viewLicenseControl.ProductCode = value; }
        }

        #endregion

        #region private instance methods

        private void AddLicense_Load(object sender, EventArgs e)
        {
            // Set the Icon image according to an Owner, if available.
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }
            else
            {
                ShowIcon = false;
            }

            // We _were_ processing the clipboard after being displayed, but then we
            // got some experience with clients who wanted a 'Paste' after copying the
            // code away to clipboard, and keeping them in, etc.
            ProcessClipboard();
            UpdateGUI();
        }

        private void AddLicense_Activated(object sender, EventArgs e)
        {
            // If we've already read something legal from the clipboard - transparently re-use.
            if (_licCurrent == null)
            {
                ProcessClipboard();
            }
            UpdateGUI();
        }

        private void btnPaste_Click(object sender, EventArgs e)
        {
            // User pasted from the clipboard - re-evaluate.
            ProcessClipboard();
            UpdateGUI();
        }

        private void btnDone_Click(object sender, EventArgs e)
        {
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancelled - clear the _licCurrent.
            _licCurrent = null;
        }

        private void UpdateGUI()
        {
            bool bClipboardAvailable = Clipboard.ContainsText();
            bool bAcceptable = false;
            if (_licCurrent != null)
            {
                bAcceptable = (viewLicenseControl.CorrectProduct && (_licCurrent.Status == LicenseStatus.SignedValid));
            }

            btnPaste.Enabled = bClipboardAvailable;
            btnDone.Enabled = bAcceptable;
        }

        private void ProcessClipboard()
        {
            string strCert;

            if (Clipboard.ContainsText())
            {
                strCert = DecodeCertificate(Clipboard.GetText());
            }
            else
            {
                strCert = "No certificate (or text) has been copied";
            }

            lblLicenseState.Text = strCert;
        }

        private string DecodeCertificate(string strCertificate)
        {
            _licCurrent = License.FromCertificate(strCertificate, true);

            string strMessage;

            if (_licCurrent == null)
            {
                tbCertEncoded.Text = strCertificate;
                viewLicenseControl.License = null;
                strMessage = "Some text has been copied but it is not a certificate";
            }
            else if (viewLicenseControl.CheckProduct(_licCurrent))
            {
                tbCertEncoded.Text = WelmeLio.Core.Text.Common.Format.ReformatBlock(strCertificate, 40, true);
                viewLicenseControl.License = _licCurrent;
                switch (_licCurrent.Status)
                {
                    case (LicenseStatus.SignedValid):
                        strMessage = "The license is valid - press 'Add' to proceed";
                        break;
                    default:
                        strMessage = "The license is valid - but has a bad signature";
                        break;
                }
            }
            else
            {
                tbCertEncoded.Text = WelmeLio.Core.Text.Common.Format.ReformatBlock(strCertificate, 40, true);
                viewLicenseControl.License = _licCurrent;
                strMessage = "This license is for another product";
            }

            return strMessage;
        }

        #endregion

        #region private Properties

        #endregion

        private TableLayoutPanel tlpMain;
        private Button btnCancel;
        private Button btnDone;
        private Button btnPaste;
        private Label label1;
        private TextBox tbCertEncoded;
        private ViewLicenseControl viewLicenseControl;
        private TableLayoutPanel tlpLicense;
        private Label lblLicenseState;

        private AddLicenseDialog _addLicenseDialog;
        private License _licCurrent;
    }
}
