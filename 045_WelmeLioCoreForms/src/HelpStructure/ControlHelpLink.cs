using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.HelpStructure {
    /// <summary>
    /// A small "Help" link pinned to the bottom left of a form. A click passes the form and the
    /// stored help ID to the given delegate.
    /// </summary>
    public class ControlHelpLink : UserControl {
        private LinkLabel llblHelp;
        private string _strHelpID;
        private HelpRequiredDelegate<string> _delHelpRequired;

        /// <summary>
        /// The constructor is private, so links are created only through AddHelpLink.
        /// </summary>
        private ControlHelpLink() {
            InitializeComponent();
        }

        public static void AddHelpLink(
            Form frmTarget, string strHelpID, HelpRequiredDelegate<string> delHelpRequired) {
            // First see if one already is added
            var clh = frmTarget.Controls["_helpLink_"] as ControlHelpLink;

            // Found by name among the form's direct controls, so a second call on the same form
            // keeps the first link, its ID and its delegate.
            if (clh == null) {
                int nCtrl = 0;
                clh = new ControlHelpLink();
                clh.Name = "_helpLink_";
                clh._strHelpID = strHelpID;
                clh._delHelpRequired = delHelpRequired;

                clh.Size = new Size(30, 13);

                // Place it at the bottom left but some controls must be moved up (all controls that dock at the bottom)
                clh.Location = new Point(10, frmTarget.ClientSize.Height - clh.Height - 10);
                clh.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

                // Move any of the controls with a bottom dock property up
                for (; nCtrl < frmTarget.Controls.Count; nCtrl++) {
                    Control cntrl = frmTarget.Controls[nCtrl];

                    // Lifts the link above each bottom-docked control by that control's height.
                    // Example: 400 client height and a 25 high status bar give a top of 400 - 13 -
                    // 10 - 25 = 352.
                    if (cntrl.Dock == DockStyle.Bottom) {
                        clh.Top -= cntrl.Height;
                    }
                }

                // After position determined add to parent form controls.
                frmTarget.Controls.Add(clh);
                // Drawn above any controls it overlaps.
                clh.BringToFront();
            }
        }

        private void llblHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            var llblSend = sender as LinkLabel;

            if (llblSend != null) {
                // This sender control may be located in any other control, so the form that
                // it is currently on must be accessed then it can be passed to the callback
                Form frmControl = llblSend.FindForm();

                if (_delHelpRequired != null) {
                    _delHelpRequired(frmControl, _strHelpID);
                }
            }
        }

        private void InitializeComponent() {
            this.llblHelp = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // llblHelp
            // 
            this.llblHelp.AutoSize = true;
            this.llblHelp.BackColor = System.Drawing.Color.Transparent;
            this.llblHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.llblHelp.Location = new System.Drawing.Point(0, 0);
            this.llblHelp.Name = "llblHelp";
            this.llblHelp.Size = new System.Drawing.Size(29, 13);
            this.llblHelp.TabIndex = 0;
            this.llblHelp.TabStop = true;
            this.llblHelp.Text = "Help";
            this.llblHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblHelp_LinkClicked);
            // 
            // ControlHelpLink
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.llblHelp);
            this.Name = "ControlHelpLink";
            this.Size = new System.Drawing.Size(30, 13);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
