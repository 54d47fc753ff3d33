/*
 * A floating tool window that edits the settings of its owning SearchReplace and sends Find Next,
 * Replace and Replace All back to it. Each edit of a control adds one to nChangeVersion; the owner
 * compares ChangeVersion with the version it last saw to decide when to read the internal
 * properties again. Those properties translate between the controls and the owner's values,
 * including the Use box and method list that together give the search method. When replace is
 * disabled, HideReplace removes the replace row and closes the gap, and ShowReplace restores it.
 */
using WelmeLio.Core.Forms.Collections;
using WelmeLio.Core.Forms.Extensions;
using WelmeLio.Core.Forms.Windows;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Helper;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static WelmeLio.Core.Forms.Dialogs.Search.SearchReplace;

namespace WelmeLio.Core.Forms.Dialogs.Search {
    public class SearchReplace_Form : Form {
        // Controls
        private Label label1;
        private ComboBox cbFindWhat;
        private ComboBox cbReplaceWith;
        private Button btnReplace;
        private Button btnReplaceAll;
        private Button btnFindNext;
        private Button btnClose;
        private RadioButton rbDirectionUp;
        private RadioButton rbDirectionDown;
        private GroupBox gbConditions;
        private ComboBox cbSearchMeathod;
        private CheckBox cbWholeWord;
        private CheckBox cbMatchCase;
        private CheckBox cbUse;
        private GroupBox gbDirection;
        private RadioButton rbSelectedText;
        private RadioButton rbWholeDocument;
        private Label lblReplaceWith;
        private ToolTip toolTip;
        private IContainer components;

        /// <summary>
        /// Owner whose Fire methods the buttons call and whose ReplaceEnabled decides whether the
        /// replace row is shown.
        /// </summary>
        private SearchReplace srdOwner;
        /// <summary>
        /// Only grows: every text, tick, radio or method change and each MRU list assignment adds
        /// one. The owner checks only for equality with its saved value.
        /// </summary>
        private int nChangeVersion;
        /// <summary>
        /// Wrap the two combo boxes; the buttons push the current text into them, and the owner
        /// moves the lists in and out as strings.
        /// </summary>
        private MRUList mrulFindWhat;
        private MRUList mrulReplaceWith;

        public SearchReplace_Form(SearchReplace srdOwner) {
            InitializeComponent();

            // Settup tabing
            TabOrderManager tomManager = new TabOrderManager(this);
            // Each control gets double buffering and the replacement font, then the tab order is
            // set with the AcrossFirst scheme.
            tomManager.AddControlAction(ControlExtensions.EnableDoubleBuffering);
            tomManager.AddControlAction(ControlExtensions.ReplaceDefaultFont);
            tomManager.SetTabOrder(TabOrderManager.TabScheme.AcrossFirst);

            this.srdOwner = srdOwner;
            // Needs srdOwner assigned first, since it reads the owner's ReplaceEnabled.
            if (!this.srdOwner.ReplaceEnabled)
                HideReplace();

            // Created after InitializeComponent, because each wraps a combo box built there.
            mrulFindWhat = new MRUList(cbFindWhat);
            mrulReplaceWith = new MRUList(cbReplaceWith);
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // components holds the tooltip.
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Win Code
        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            label1 = new System.Windows.Forms.Label();
            cbFindWhat = new System.Windows.Forms.ComboBox();
            lblReplaceWith = new System.Windows.Forms.Label();
            cbReplaceWith = new System.Windows.Forms.ComboBox();
            btnFindNext = new System.Windows.Forms.Button();
            btnReplace = new System.Windows.Forms.Button();
            btnReplaceAll = new System.Windows.Forms.Button();
            btnClose = new System.Windows.Forms.Button();
            gbDirection = new System.Windows.Forms.GroupBox();
            rbDirectionDown = new System.Windows.Forms.RadioButton();
            rbDirectionUp = new System.Windows.Forms.RadioButton();
            gbConditions = new System.Windows.Forms.GroupBox();
            cbSearchMeathod = new System.Windows.Forms.ComboBox();
            cbUse = new System.Windows.Forms.CheckBox();
            cbWholeWord = new System.Windows.Forms.CheckBox();
            cbMatchCase = new System.Windows.Forms.CheckBox();
            rbSelectedText = new System.Windows.Forms.RadioButton();
            rbWholeDocument = new System.Windows.Forms.RadioButton();
            toolTip = new System.Windows.Forms.ToolTip(components);
            gbDirection.SuspendLayout();
            gbConditions.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(8, 8);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(72, 20);
            label1.TabIndex = 0;
            label1.Text = "Fi&nd what";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbFindWhat
            // 
            cbFindWhat.Location = new System.Drawing.Point(84, 8);
            cbFindWhat.MaxDropDownItems = 10;
            cbFindWhat.Name = "cbFindWhat";
            cbFindWhat.Size = new System.Drawing.Size(240, 21);
            cbFindWhat.TabIndex = 0;
            toolTip.SetToolTip(cbFindWhat, "Text to find");
            cbFindWhat.Enter += new System.EventHandler(cbFindWhat_Enter);
            cbFindWhat.TextChanged += new System.EventHandler(cbFindWhat_TextChanged);
            // 
            // lblReplaceWith
            // 
            lblReplaceWith.Location = new System.Drawing.Point(8, 32);
            lblReplaceWith.Name = "lblReplaceWith";
            lblReplaceWith.Size = new System.Drawing.Size(72, 20);
            lblReplaceWith.TabIndex = 2;
            lblReplaceWith.Text = "Re&place with";
            lblReplaceWith.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbReplaceWith
            // 
            cbReplaceWith.Location = new System.Drawing.Point(84, 32);
            cbReplaceWith.MaxDropDownItems = 10;
            cbReplaceWith.Name = "cbReplaceWith";
            cbReplaceWith.Size = new System.Drawing.Size(240, 21);
            cbReplaceWith.TabIndex = 1;
            toolTip.SetToolTip(cbReplaceWith, "Text to replace the text that has been found");
            cbReplaceWith.Enter += new System.EventHandler(cbReplaceWith_Enter);
            cbReplaceWith.TextChanged += new System.EventHandler(cbReplaceWith_TextChanged);
            // 
            // btnFindNext
            // 
            btnFindNext.Location = new System.Drawing.Point(332, 8);
            btnFindNext.Name = "btnFindNext";
            btnFindNext.Size = new System.Drawing.Size(80, 24);
            btnFindNext.TabIndex = 6;
            btnFindNext.Text = "&Find Next";
            toolTip.SetToolTip(btnFindNext, "Find the next occurance of Find Text");
            btnFindNext.Click += new System.EventHandler(btnFindNext_Click);
            // 
            // btnReplace
            // 
            btnReplace.Location = new System.Drawing.Point(332, 40);
            btnReplace.Name = "btnReplace";
            btnReplace.Size = new System.Drawing.Size(80, 24);
            btnReplace.TabIndex = 7;
            btnReplace.Text = "&Replace";
            toolTip.SetToolTip(btnReplace, "Replace the current selection with Replace Text");
            btnReplace.Click += new System.EventHandler(btnReplace_Click);
            // 
            // btnReplaceAll
            // 
            btnReplaceAll.Location = new System.Drawing.Point(332, 72);
            btnReplaceAll.Name = "btnReplaceAll";
            btnReplaceAll.Size = new System.Drawing.Size(80, 24);
            btnReplaceAll.TabIndex = 8;
            btnReplaceAll.Text = "Replace &All";
            toolTip.SetToolTip(btnReplaceAll, "Replace all occurances of Find Text with Replace Text");
            btnReplaceAll.Click += new System.EventHandler(btnReplaceAll_Click);
            // 
            // btnClose
            // 
            btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnClose.Location = new System.Drawing.Point(332, 140);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(80, 24);
            btnClose.TabIndex = 9;
            btnClose.Text = "Close";
            btnClose.Click += new System.EventHandler(btnClose_Click);
            // 
            // gbDirection
            // 
            gbDirection.Controls.Add(rbDirectionDown);
            gbDirection.Controls.Add(rbDirectionUp);
            gbDirection.Location = new System.Drawing.Point(236, 76);
            gbDirection.Name = "gbDirection";
            gbDirection.Size = new System.Drawing.Size(88, 88);
            gbDirection.TabIndex = 5;
            gbDirection.TabStop = false;
            gbDirection.Text = "Direction";
            // 
            // rbDirectionDown
            // 
            rbDirectionDown.Checked = true;
            rbDirectionDown.Location = new System.Drawing.Point(6, 52);
            rbDirectionDown.Name = "rbDirectionDown";
            rbDirectionDown.Size = new System.Drawing.Size(70, 20);
            rbDirectionDown.TabIndex = 1;
            rbDirectionDown.TabStop = true;
            rbDirectionDown.Text = "&Down";
            rbDirectionDown.CheckedChanged += new System.EventHandler(rbDirectionDown_CheckedChanged);
            // 
            // rbDirectionUp
            // 
            rbDirectionUp.Location = new System.Drawing.Point(6, 28);
            rbDirectionUp.Name = "rbDirectionUp";
            rbDirectionUp.Size = new System.Drawing.Size(70, 20);
            rbDirectionUp.TabIndex = 0;
            rbDirectionUp.Text = "&Up";
            rbDirectionUp.CheckedChanged += new System.EventHandler(rbDirectionUp_CheckedChanged);
            // 
            // gbConditions
            // 
            gbConditions.Controls.Add(cbSearchMeathod);
            gbConditions.Controls.Add(cbUse);
            gbConditions.Controls.Add(cbWholeWord);
            gbConditions.Controls.Add(cbMatchCase);
            gbConditions.Location = new System.Drawing.Point(8, 76);
            gbConditions.Name = "gbConditions";
            gbConditions.Size = new System.Drawing.Size(220, 88);
            gbConditions.TabIndex = 4;
            gbConditions.TabStop = false;
            gbConditions.Text = "Conditions";
            // 
            // cbSearchMeathod
            // 
            cbSearchMeathod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbSearchMeathod.Enabled = false;
            cbSearchMeathod.Items.AddRange(new object[] { "Wild Card", "Regalar Expression" });
            cbSearchMeathod.Location = new System.Drawing.Point(56, 60);
            cbSearchMeathod.Name = "cbSearchMeathod";
            cbSearchMeathod.Size = new System.Drawing.Size(156, 21);
            cbSearchMeathod.TabIndex = 3;
            cbSearchMeathod.SelectedIndexChanged += new System.EventHandler(cbSearchMeathod_SelectedIndexChanged);
            // 
            // cbUse
            // 
            cbUse.Location = new System.Drawing.Point(8, 60);
            cbUse.Name = "cbUse";
            cbUse.Size = new System.Drawing.Size(48, 20);
            cbUse.TabIndex = 2;
            cbUse.Text = "U&se";
            toolTip.SetToolTip(cbUse, "Check to use regular expressions or wildcards");
            cbUse.CheckedChanged += new System.EventHandler(cbUse_CheckedChanged);
            // 
            // cbWholeWord
            // 
            cbWholeWord.Location = new System.Drawing.Point(8, 18);
            cbWholeWord.Name = "cbWholeWord";
            cbWholeWord.Size = new System.Drawing.Size(120, 20);
            cbWholeWord.TabIndex = 0;
            cbWholeWord.Text = "&Whole Word Only";
            toolTip.SetToolTip(cbWholeWord, "Search for complete words only");
            cbWholeWord.CheckedChanged += new System.EventHandler(cbWholeWord_CheckedChanged);
            // 
            // cbMatchCase
            // 
            cbMatchCase.Location = new System.Drawing.Point(8, 40);
            cbMatchCase.Name = "cbMatchCase";
            cbMatchCase.Size = new System.Drawing.Size(120, 20);
            cbMatchCase.TabIndex = 1;
            cbMatchCase.Text = "&Match Case";
            toolTip.SetToolTip(cbMatchCase, "The text must have the same case to match the Find Text");
            cbMatchCase.CheckedChanged += new System.EventHandler(cbMatchCase_CheckedChanged);
            // 
            // rbSelectedText
            // 
            rbSelectedText.Location = new System.Drawing.Point(212, 56);
            rbSelectedText.Name = "rbSelectedText";
            rbSelectedText.Size = new System.Drawing.Size(100, 20);
            rbSelectedText.TabIndex = 3;
            rbSelectedText.Text = "Selected &Text";
            toolTip.SetToolTip(rbSelectedText, "Search the selected text only");
            rbSelectedText.CheckedChanged += new System.EventHandler(rbSelectedText_CheckedChanged);
            // 
            // rbWholeDocument
            // 
            rbWholeDocument.Checked = true;
            rbWholeDocument.Location = new System.Drawing.Point(84, 56);
            rbWholeDocument.Name = "rbWholeDocument";
            rbWholeDocument.Size = new System.Drawing.Size(120, 20);
            rbWholeDocument.TabIndex = 2;
            rbWholeDocument.TabStop = true;
            rbWholeDocument.Text = "Whole &Document";
            toolTip.SetToolTip(rbWholeDocument, "Search the whole document");
            rbWholeDocument.CheckedChanged += new System.EventHandler(rbWholeDocument_CheckedChanged);
            // 
            // SearchReplace_Form
            // 
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(420, 170);
            Controls.Add(rbSelectedText);
            Controls.Add(rbWholeDocument);
            Controls.Add(cbReplaceWith);
            Controls.Add(cbFindWhat);
            Controls.Add(gbConditions);
            Controls.Add(gbDirection);
            Controls.Add(btnClose);
            Controls.Add(btnReplaceAll);
            Controls.Add(btnReplace);
            Controls.Add(btnFindNext);
            Controls.Add(lblReplaceWith);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SearchReplace_Form";
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Search Text";
            Deactivate += new System.EventHandler(SearchReplace_Form_Deactivate);
            Load += new System.EventHandler(SearchReplace_Form_Load);
            Activated += new System.EventHandler(SearchReplace_Form_Activated);
            gbDirection.ResumeLayout(false);
            gbConditions.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        #region Event handlers
        private void SearchReplace_Form_Load(object sender, EventArgs e) {
            // When the owner wrote the Normal method, the list has no selection; Wild Card is
            // picked so the list is ready if Use gets ticked, and the change adds one to the
            // version.
            if (cbSearchMeathod.SelectedIndex == -1)
                cbSearchMeathod.SelectedIndex = 0;

            // FindWhat's setter skips empty text, so TextChanged may never have run; this call
            // disables the buttons in that case.
            CheckControls();
        }

        private void SearchReplace_Form_Activated(object sender, EventArgs e) {
            Opacity = 1;
        }
        /// <summary>
        /// The form fades to 70 percent opacity while another window is active and turns opaque
        /// again when it gets focus.
        /// </summary>
        private void SearchReplace_Form_Deactivate(object sender, EventArgs e) {
            Opacity = 0.7;
        }

        private void cbFindWhat_Enter(object sender, EventArgs e) {
            // Selecting the whole entry on focus lets typing replace it.
            cbFindWhat.SelectAll();
        }
        private void cbFindWhat_TextChanged(object sender, EventArgs e) {
            // The action buttons follow whether there is find text.
            CheckControls();
            nChangeVersion++;
        }

        private void cbReplaceWith_Enter(object sender, EventArgs e) {
            cbReplaceWith.SelectAll();
        }
        private void cbReplaceWith_TextChanged(object sender, EventArgs e) {
            // The replace text does not affect the buttons, only the version.
            nChangeVersion++;
        }

        private void rbWholeDocument_CheckedChanged(object sender, EventArgs e) {
            nChangeVersion++;
        }
        private void rbSelectedText_CheckedChanged(object sender, EventArgs e) {
            nChangeVersion++;
        }

        private void cbWholeWord_CheckedChanged(object sender, EventArgs e) {
            nChangeVersion++;
        }

        private void cbMatchCase_CheckedChanged(object sender, EventArgs e) {
            nChangeVersion++;
        }

        private void cbUse_CheckedChanged(object sender, EventArgs e) {
            nChangeVersion++;
            // While Use is ticked, Whole Word is greyed, so WholeWordOnly reads false, and the
            // method list becomes selectable.
            cbWholeWord.Enabled = !cbUse.Checked;
            cbSearchMeathod.Enabled = cbUse.Checked;
        }

        private void cbSearchMeathod_SelectedIndexChanged(object sender, EventArgs e) {
            nChangeVersion++;
        }

        private void rbDirectionUp_CheckedChanged(object sender, EventArgs e) {
            nChangeVersion++;
        }
        private void rbDirectionDown_CheckedChanged(object sender, EventArgs e) {
            nChangeVersion++;
        }

        // Button Press Events
        private void btnFindNext_Click(object sender, EventArgs e) {
            try {
                // Both texts go into their MRU lists before the owner's search runs.
                mrulFindWhat.StoreCurrent();
                mrulReplaceWith.StoreCurrent();
                srdOwner.FireFindNext();
            } catch (TextSearch.FindExpressionException f) {
                // A bad find expression is reported with the message of the exception it wraps,
                // and the form stays open.
                MessageBox.Show(this, f.InnerException.Message, "Search/Replace Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnReplace_Click(object sender, EventArgs e) {
            try {
                // Replace stores no MRU entries, unlike the other two buttons.
                srdOwner.FireReplace();
            } catch (TextSearch.FindExpressionException f) {
                MessageBox.Show(this, f.InnerException.Message, "Search/Replace Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnReplaceAll_Click(object sender, EventArgs e) {
            try {
                mrulFindWhat.StoreCurrent();
                mrulReplaceWith.StoreCurrent();
                srdOwner.FireReplaceAll();
            } catch (TextSearch.FindExpressionException f) {
                MessageBox.Show(this, f.InnerException.Message, "Search/Replace Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnClose_Click(object sender, EventArgs e) {
            // Close raises Closing, where the owner reads the settings back, and Closed, where it
            // drops this form.
            Close();
        }
        #endregion

        #region Form read/write properties
        // Read/write properties
        internal string FindWhat {
            get { return cbFindWhat.Text; }
            set {
                // Empty text is ignored, leaving the combo box as it was; a non-empty value raises
                // TextChanged, which adds to the version and updates the buttons.
                if (value.Length > 0) {
                    cbFindWhat.SelectedIndex = -1;	// This sets .Text to the none selected String
                    cbFindWhat.Text = value;
                }
            }
        }

        internal string FindWhatMRU {
            get { return mrulFindWhat.GetList(); }
            set {
                // Counts as a change even when the list is the same.
                nChangeVersion++;
                mrulFindWhat.SetList(value);
            }
        }

        internal string ReplaceWith {
            get { return cbReplaceWith.Text; }
            set {
                if (value.Length > 0) {
                    cbReplaceWith.SelectedIndex = -1;	// This sets .Text to the none selected String
                    cbReplaceWith.Text = value;
                }
            }
        }

        internal string ReplaceWithMRU {
            get { return mrulReplaceWith.GetList(); }
            set {
                nChangeVersion++;
                mrulReplaceWith.SetList(value);
            }
        }

        internal SearchReplace.Scope SearchScope {
            get {
                // Only the whole-document radio gives Document; any other state, including neither
                // radio ticked, gives Selection.
                return rbWholeDocument.Checked
                    ? Scope.Document
                    : Scope.Selection;
            }
            set {
                // Both radios are set so the pair matches the value; Document ticks whole-document
                // and clears selected text.
                rbWholeDocument.Checked = value == Scope.Document;
                rbSelectedText.Checked = value == Scope.Selection;
            }
        }

        internal string SearchIn {
            // Always empty; the form has no control for it.
            get { return string.Empty; }
        }

        internal bool WholeWordOnly {
            // Greyed by Use, the box keeps its tick but takes no part in the search.
            get { return cbWholeWord.Enabled && cbWholeWord.Checked; }
            set { cbWholeWord.Checked = value; }
        }

        internal bool MatchCase {
            get { return cbMatchCase.Checked; }
            set { cbMatchCase.Checked = value; }
        }

        internal TextSearch.Meathod SearchMeathod {
            get {
                return cbUse.Checked
                    ? cbSearchMeathod.SelectedIndex == 0
                               ? TextSearch.Meathod.WildCard
                               : cbSearchMeathod.SelectedIndex == 1 ? TextSearch.Meathod.RegEx : TextSearch.Meathod.Normal
                    : TextSearch.Meathod.Normal;
            }
            set {
                // Normal unticks Use and leaves the list as it is; any other value ticks it, which
                // enables the list, and picks index 0 for WildCard or 1 otherwise.
                cbUse.Checked = value != TextSearch.Meathod.Normal;
                if (cbUse.Checked) {
                    cbSearchMeathod.SelectedIndex = value == TextSearch.Meathod.WildCard ? 0 : 1;
                }
            }
        }

        internal TextSearch.Direction SearchDirection {
            get {
                // Only a ticked Up radio gives Up; Down is also the result when neither radio is
                // ticked.
                return rbDirectionUp.Checked
                    ? TextSearch.Direction.Up
                    : TextSearch.Direction.Down;
            }
            set {
                rbDirectionUp.Checked = value == TextSearch.Direction.Up;
                rbDirectionDown.Checked = value == TextSearch.Direction.Down;
            }
        }

        internal int ChangeVersion => nChangeVersion;
        #endregion

        #region Private helpers
        private void HideReplace() {
            // With the designer layout the replace row sits at 32 and the scope radios at 56, so
            // nDiff is 24.
            int nDiff = rbWholeDocument.Top - cbReplaceWith.Top;
            int nTop = cbReplaceWith.Top;

            lblReplaceWith.Visible = false;
            cbReplaceWith.Visible = false;
            btnReplace.Visible = false;
            btnReplaceAll.Visible = false;

            foreach (Control ctlControl in Controls) {
                // Every top-level control at or below the replace row, hidden ones included, moves
                // up by nDiff, while the find row at 8 stays; controls inside the group boxes move
                // with their box.
                if (ctlControl.Top >= nTop) {
                    ctlControl.Top -= nDiff;
                }
            }

            // The form shrinks by the same 24 pixels.
            Height -= nDiff;
        }

        /// <summary>
        /// Undoes HideReplace, for Replace asked while the find-only form is open: the replace
        /// fields show and every control but the find line moves back down. Does nothing while the
        /// fields show.
        /// </summary>
        internal void ShowReplace() {
            if (cbReplaceWith.Visible)
                return;
            // Measured after HideReplace moved things: radios at 32 and the replace row at 8,
            // which again gives 24.
            int nDiff = rbWholeDocument.Top - cbReplaceWith.Top;

            lblReplaceWith.Visible = true;
            cbReplaceWith.Visible = true;
            btnReplace.Visible = true;
            btnReplaceAll.Visible = true;

            foreach (Control ctlControl in Controls) {
                // The find label, box and Find Next button never moved, so they are skipped; all
                // others, the replace row included, go back down by nDiff.
                if (ctlControl != label1 && ctlControl != cbFindWhat && ctlControl != btnFindNext) {
                    ctlControl.Top += nDiff;
                }
            }

            Height += nDiff;
        }

        private void CheckControls() {
            // An empty find text disables all three action buttons; Close stays available.
            bool bHasText = cbFindWhat.Text.Length > 0;
            btnFindNext.Enabled = bHasText;
            btnReplace.Enabled = bHasText;
            btnReplaceAll.Enabled = bHasText;
        }
        #endregion
    }
}
