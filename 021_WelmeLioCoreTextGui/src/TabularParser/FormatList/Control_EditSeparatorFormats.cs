/*
 * A WinForms user control for editing a caller-supplied SeparatorFormatCollection. The left grid
 * lists the formats through a view collection, and the right-hand detail controls are data-bound
 * to whichever single format is selected. Assigning ExternalFormats connects the view to the grid,
 * rebinds the details and subscribes to list changes. Toolbar handlers add, duplicate, remove,
 * reorder or reset formats through the collection, then restore the grid selection. The
 * _bFormatsEditing flag makes the control ignore grid selection changes while a bulk edit is in
 * progress; Format_EndEdit clears the flag and rebinds the detail controls once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.Forms;
using WelmeLio.Core.Forms.Collections;
using WelmeLio.Core.Text.Gui.Properties;

namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    public class Control_EditSeparatorFormats : UserControl
    {
        #region Member Variables

        /// <summary>
        /// Collection being edited, supplied through ExternalFormats; every toolbar action changes
        /// it directly.
        /// </summary>
        private SeparatorFormatCollection _editorCollection;
        /// <summary>
        /// View wrapper used as the grid's DataSource; grid row index i corresponds to
        /// _cmdViewCollection[i].SeparatorFormat.
        /// </summary>
        private readonly SeparatorFormatViewCollection _cmdViewCollection;
        /// <summary>
        /// Format currently bound to the detail controls; null unless exactly one grid row is
        /// selected.
        /// </summary>
        private SeparatorFormat _editorCmd;

        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.GroupBox gbFormatDetails;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DataGridView dgvFiles;
        private System.Windows.Forms.SplitContainer scFormats;
        private System.Windows.Forms.ToolStrip tbMain;
        private System.Windows.Forms.ToolStripButton tbbAdd;
        private System.Windows.Forms.ToolStripButton tbbDuplicate;
        private System.Windows.Forms.ToolStripButton tbbRemove;
        private System.Windows.Forms.ToolStripButton tbbUp;
        private System.Windows.Forms.ToolStripButton tbbDown;
        private System.Windows.Forms.ToolStripButton tbbAutoConfig;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.CheckBox cbHasHeader;
        private System.Windows.Forms.ComboBox cbFieldOpen;
        private System.Windows.Forms.ComboBox cbFieldClose;
        private System.Windows.Forms.ComboBox cbFieldSeparate;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvcOldFileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvhSize;
        private System.Windows.Forms.CheckBox cbUseAsDefault;
        private System.Windows.Forms.CheckBox cbAlwaysSurround;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Starts true, so SelectionChanged is ignored until ExternalFormats receives a non-null
        /// collection and calls Format_EndEdit.
        /// </summary>
        private bool _bFormatsEditing = true;

        /// <summary>
        /// Signature used with BeginInvoke to defer setting a combo's text until after its
        /// selection event.
        /// </summary>
        private delegate void SetComboText(ComboBox cbTarget, string strValue);
        
        #endregion Member Variables

        #region Constructors

        public Control_EditSeparatorFormats()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Add any initialization after the InitializeComponent() call
            _cmdViewCollection = new SeparatorFormatViewCollection();
            Disposed += Control_EditFormats_Disposed;
        }
        
        /// <summary>
        /// Unsubscribes itself, so it runs only on the first Disposed event.
        /// </summary>
        void Control_EditFormats_Disposed(object sender, EventArgs e)
        {
            Disposed -= Control_EditFormats_Disposed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.scFormats = new System.Windows.Forms.SplitContainer();
            this.dgvFiles = new System.Windows.Forms.DataGridView();
            this.dgvcOldFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvhSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gbFormatDetails = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.cbAlwaysSurround = new System.Windows.Forms.CheckBox();
            this.cbUseAsDefault = new System.Windows.Forms.CheckBox();
            this.cbFieldSeparate = new System.Windows.Forms.ComboBox();
            this.cbFieldClose = new System.Windows.Forms.ComboBox();
            this.cbFieldOpen = new System.Windows.Forms.ComboBox();
            this.cbHasHeader = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbMain = new System.Windows.Forms.ToolStrip();
            this.tbbAdd = new System.Windows.Forms.ToolStripButton();
            this.tbbDuplicate = new System.Windows.Forms.ToolStripButton();
            this.tbbRemove = new System.Windows.Forms.ToolStripButton();
            this.tbbUp = new System.Windows.Forms.ToolStripButton();
            this.tbbDown = new System.Windows.Forms.ToolStripButton();
            this.tbbAutoConfig = new System.Windows.Forms.ToolStripButton();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.scFormats)).BeginInit();
            this.scFormats.Panel1.SuspendLayout();
            this.scFormats.Panel2.SuspendLayout();
            this.scFormats.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFiles)).BeginInit();
            this.gbFormatDetails.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.tbMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // scFormats
            // 
            this.scFormats.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scFormats.Location = new System.Drawing.Point(0, 38);
            this.scFormats.Name = "scFormats";
            // 
            // scFormats.Panel1
            // 
            this.scFormats.Panel1.Controls.Add(this.dgvFiles);
            // 
            // scFormats.Panel2
            // 
            this.scFormats.Panel2.Controls.Add(this.gbFormatDetails);
            this.scFormats.Size = new System.Drawing.Size(533, 337);
            this.scFormats.SplitterDistance = 250;
            this.scFormats.SplitterWidth = 6;
            this.scFormats.TabIndex = 6;
            // 
            // dgvFiles
            // 
            this.dgvFiles.AllowUserToAddRows = false;
            this.dgvFiles.AllowUserToDeleteRows = false;
            this.dgvFiles.AllowUserToResizeRows = false;
            this.dgvFiles.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dgvFiles.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgvFiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvFiles.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Lavender;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvFiles.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvcOldFileName,
            this.dgvhSize});
            this.dgvFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvFiles.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgvFiles.GridColor = System.Drawing.SystemColors.Control;
            this.dgvFiles.Location = new System.Drawing.Point(0, 0);
            this.dgvFiles.Name = "dgvFiles";
            this.dgvFiles.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dgvFiles.RowHeadersVisible = false;
            this.dgvFiles.RowHeadersWidth = 20;
            this.dgvFiles.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvFiles.Size = new System.Drawing.Size(250, 337);
            this.dgvFiles.TabIndex = 5;
            this.dgvFiles.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvFiles_RowsAdded);
            this.dgvFiles.SelectionChanged += new System.EventHandler(this.dgvFiles_SelectionChanged);
            // 
            // dgvcOldFileName
            // 
            this.dgvcOldFileName.DataPropertyName = "Name";
            this.dgvcOldFileName.HeaderText = "Name";
            this.dgvcOldFileName.Name = "dgvcOldFileName";
            this.dgvcOldFileName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dgvcOldFileName.Width = 120;
            // 
            // dgvhSize
            // 
            this.dgvhSize.DataPropertyName = "IncludeHeader";
            dataGridViewCellStyle2.NullValue = null;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvhSize.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvhSize.HeaderText = "Header";
            this.dgvhSize.Name = "dgvhSize";
            this.dgvhSize.ReadOnly = true;
            this.dgvhSize.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dgvhSize.Width = 60;
            // 
            // gbFormatDetails
            // 
            this.gbFormatDetails.Controls.Add(this.tableLayoutPanel);
            this.gbFormatDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbFormatDetails.Location = new System.Drawing.Point(0, 0);
            this.gbFormatDetails.Name = "gbFormatDetails";
            this.gbFormatDetails.Size = new System.Drawing.Size(277, 337);
            this.gbFormatDetails.TabIndex = 1;
            this.gbFormatDetails.TabStop = false;
            this.gbFormatDetails.Text = "Format Details";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.cbAlwaysSurround, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.cbUseAsDefault, 0, 6);
            this.tableLayoutPanel.Controls.Add(this.cbFieldSeparate, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.cbFieldClose, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.cbFieldOpen, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.cbHasHeader, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tbName, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.label5, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.label4, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 8;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(271, 318);
            this.tableLayoutPanel.TabIndex = 11;
            // 
            // cbAlwaysSurround
            // 
            this.cbAlwaysSurround.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.cbAlwaysSurround, 2);
            this.cbAlwaysSurround.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbAlwaysSurround.Location = new System.Drawing.Point(3, 110);
            this.cbAlwaysSurround.Name = "cbAlwaysSurround";
            this.cbAlwaysSurround.Size = new System.Drawing.Size(265, 17);
            this.cbAlwaysSurround.TabIndex = 38;
            this.cbAlwaysSurround.Text = "Always use field open/close";
            this.cbAlwaysSurround.UseVisualStyleBackColor = true;
            // 
            // cbUseAsDefault
            // 
            this.cbUseAsDefault.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.cbUseAsDefault, 2);
            this.cbUseAsDefault.Location = new System.Drawing.Point(3, 156);
            this.cbUseAsDefault.Name = "cbUseAsDefault";
            this.cbUseAsDefault.Size = new System.Drawing.Size(183, 17);
            this.cbUseAsDefault.TabIndex = 37;
            this.cbUseAsDefault.Text = "Use as default copy/paste format";
            this.cbUseAsDefault.UseVisualStyleBackColor = true;
            // 
            // cbFieldSeparate
            // 
            this.cbFieldSeparate.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.cbFieldSeparate.Location = new System.Drawing.Point(84, 83);
            this.cbFieldSeparate.Name = "cbFieldSeparate";
            this.cbFieldSeparate.Size = new System.Drawing.Size(184, 21);
            this.cbFieldSeparate.TabIndex = 36;
            this.cbFieldSeparate.SelectionChangeCommitted += new System.EventHandler(this.ComboBox_SelectionChangeCommitted);
            // 
            // cbFieldClose
            // 
            this.cbFieldClose.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.cbFieldClose.Location = new System.Drawing.Point(84, 56);
            this.cbFieldClose.Name = "cbFieldClose";
            this.cbFieldClose.Size = new System.Drawing.Size(184, 21);
            this.cbFieldClose.TabIndex = 35;
            this.cbFieldClose.SelectionChangeCommitted += new System.EventHandler(this.ComboBox_SelectionChangeCommitted);
            // 
            // cbFieldOpen
            // 
            this.cbFieldOpen.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.cbFieldOpen.Location = new System.Drawing.Point(84, 29);
            this.cbFieldOpen.Name = "cbFieldOpen";
            this.cbFieldOpen.Size = new System.Drawing.Size(184, 21);
            this.cbFieldOpen.TabIndex = 34;
            this.cbFieldOpen.SelectionChangeCommitted += new System.EventHandler(this.ComboBox_SelectionChangeCommitted);
            // 
            // cbHasHeader
            // 
            this.cbHasHeader.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.cbHasHeader, 2);
            this.cbHasHeader.Location = new System.Drawing.Point(3, 133);
            this.cbHasHeader.Name = "cbHasHeader";
            this.cbHasHeader.Size = new System.Drawing.Size(168, 17);
            this.cbHasHeader.TabIndex = 33;
            this.cbHasHeader.Text = "Include column header names";
            this.cbHasHeader.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 26);
            this.label2.TabIndex = 0;
            this.label2.Text = "Name";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbName
            // 
            this.tbName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.tbName.Location = new System.Drawing.Point(84, 3);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(184, 20);
            this.tbName.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(3, 80);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 27);
            this.label5.TabIndex = 4;
            this.label5.Text = "Field Separate";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 27);
            this.label1.TabIndex = 9;
            this.label1.Text = "Field Close";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(3, 26);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 27);
            this.label4.TabIndex = 2;
            this.label4.Text = "Field Open";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbMain
            // 
            this.tbMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbbAdd,
            this.tbbDuplicate,
            this.tbbRemove,
            this.tbbUp,
            this.tbbDown,
            this.tbbAutoConfig});
            this.tbMain.Location = new System.Drawing.Point(0, 0);
            this.tbMain.Name = "tbMain";
            this.tbMain.Size = new System.Drawing.Size(533, 38);
            this.tbMain.TabIndex = 12;
            // 
            // tbbAdd
            // 
            this.tbbAdd.AutoToolTip = false;
            this.tbbAdd.Image = Resources.NewDocumentHS;
            this.tbbAdd.Name = "tbbAdd";
            this.tbbAdd.Size = new System.Drawing.Size(33, 35);
            this.tbbAdd.Text = "Add";
            this.tbbAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tbbAdd.ToolTipText = "Add a new format";
            this.tbbAdd.Click += new System.EventHandler(this.tbbAdd_Click);
            // 
            // tbbDuplicate
            // 
            this.tbbDuplicate.Image = Resources.CopyHS;
            this.tbbDuplicate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbbDuplicate.Name = "tbbDuplicate";
            this.tbbDuplicate.Size = new System.Drawing.Size(61, 35);
            this.tbbDuplicate.Text = "Duplicate";
            this.tbbDuplicate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tbbDuplicate.ToolTipText = "Duplicate the selected format(s)";
            this.tbbDuplicate.Click += new System.EventHandler(this.tbbDuplicate_Click);
            // 
            // tbbRemove
            // 
            this.tbbRemove.AutoToolTip = false;
            this.tbbRemove.Image = Resources.DeleteHS;
            this.tbbRemove.Name = "tbbRemove";
            this.tbbRemove.Size = new System.Drawing.Size(54, 35);
            this.tbbRemove.Text = "Remove";
            this.tbbRemove.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tbbRemove.ToolTipText = "Remove the selected format(s)";
            this.tbbRemove.Click += new System.EventHandler(this.tbbRemove_Click);
            // 
            // tbbUp
            // 
            this.tbbUp.AutoToolTip = false;
            this.tbbUp.Image = Resources.MoveUpHS;
            this.tbbUp.Name = "tbbUp";
            this.tbbUp.Size = new System.Drawing.Size(59, 35);
            this.tbbUp.Text = "Move Up";
            this.tbbUp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tbbUp.ToolTipText = "Move the selected format(s) up";
            this.tbbUp.Click += new System.EventHandler(this.tbbUp_Click);
            // 
            // tbbDown
            // 
            this.tbbDown.AutoToolTip = false;
            this.tbbDown.Image = Resources.MoveDownHS;
            this.tbbDown.Name = "tbbDown";
            this.tbbDown.Size = new System.Drawing.Size(75, 35);
            this.tbbDown.Text = "Move Down";
            this.tbbDown.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tbbDown.ToolTipText = "Move the selected format(s) down";
            this.tbbDown.Click += new System.EventHandler(this.tbbDown_Click);
            // 
            // tbbAutoConfig
            // 
            this.tbbAutoConfig.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tbbAutoConfig.Image = Resources.Revert;
            this.tbbAutoConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbbAutoConfig.Name = "tbbAutoConfig";
            this.tbbAutoConfig.Size = new System.Drawing.Size(85, 35);
            this.tbbAutoConfig.Text = "Reset Defaults";
            this.tbbAutoConfig.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tbbAutoConfig.Click += new System.EventHandler(this.tbbAutoConfig_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // Control_EditSeparatorFormats
            // 
            this.Controls.Add(this.scFormats);
            this.Controls.Add(this.tbMain);
            this.Name = "Control_EditSeparatorFormats";
            this.Size = new System.Drawing.Size(533, 375);
            this.Load += new System.EventHandler(this.Control_EditFormats_Load);
            this.scFormats.Panel1.ResumeLayout(false);
            this.scFormats.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.scFormats)).EndInit();
            this.scFormats.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvFiles)).EndInit();
            this.gbFormatDetails.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.tbMain.ResumeLayout(false);
            this.tbMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion InitializeComponent

        public SeparatorFormatCollection ExternalFormats
        {
            get
            {
                return _editorCollection;
            }
            set
            {
                // Assigning the current collection again, including null over null, does nothing.
                if (!Equals(_editorCollection, value))
                {
                    if (_editorCollection != null)
                    {
                        // The old collection is detached in this order: unhook the list handler,
                        // clear the view's source, then call RemoveInvalid on the outgoing
                        // collection.
                        _cmdViewCollection.ListChanged -= _cmdViewCollection_ListChanged;
                        _cmdViewCollection.SeparatorFormats = null;
                        _editorCollection.RemoveInvalid();
                    }

                    _editorCollection = value;
                    
                    if (_editorCollection != null)
                    {
                        // The order matters here: the view gets its source, then the grid binds to
                        // it, then Format_EndEdit enables selection handling and syncs the
                        // details. The ListChanged handler is attached last, after this first
                        // sync.
                        _cmdViewCollection.SeparatorFormats = _editorCollection;
                        // Assign datasource, then end edit to validate and populate data
                        dgvFiles.AutoGenerateColumns = false;
                        dgvFiles.DataSource = _cmdViewCollection;
                        Format_EndEdit();
                        _cmdViewCollection.ListChanged += _cmdViewCollection_ListChanged;
                    }
                }
            }
        }

        #endregion Constructors

        #region Event Handlers

        #region Main Gui

        private void Control_EditFormats_Load(object sender, EventArgs e)
        {
            // Combo lists are filled once, then button states are set from the current selection.
            GUI_Initialise();
            GUI_Update();
        }
        
        #endregion Main Gui

        #region Individual Format

        private void tbbAdd_Click(object sender, EventArgs e)
        {
            // The new format is named from the base "New Format" by AddNextName. No BeginEdit is
            // used, so the selection change it causes runs the normal sync and button update.
            var lstMove = new List<SeparatorFormat>();
            lstMove.Add(_editorCollection.AddNextName("New Format"));
            Format_SetSelection(lstMove);
        }

        /// <summary>
        /// Originals are captured before ClearSelection and the inserts, because both change which
        /// rows are selected. Each copy is inserted directly after its original, and IndexOf is
        /// re-read every time. Example: with originals at 1 and 3, one copy lands at 2, the old 3
        /// shifts to 4, and its copy lands at 5, whichever original is processed first.
        /// </summary>
        private void tbbDuplicate_Click(object sender, EventArgs e)
        {
            var lstOrig = new List<SeparatorFormat>();
            var lstMove = new List<SeparatorFormat>();
            // Suppresses SelectionChanged while rows churn; Format_EndEdit later rebinds the
            // details once.
            Format_BeginEdit();
            foreach (DataGridViewRow dgvRow in dgvFiles.SelectedRows)
                lstOrig.Add(_cmdViewCollection[dgvRow.Index].SeparatorFormat);
            dgvFiles.ClearSelection();
            foreach (var cmd in lstOrig)
                lstMove.Add(_editorCollection.InsertNextName(_editorCollection.IndexOf(cmd) + 1, cmd.Name, cmd));
            Format_SetSelection(lstMove);
            Format_EndEdit();
            GUI_Update();
        }

        private void tbbRemove_Click(object sender, EventArgs e)
        {
            // Formats are collected from the selected rows before removal, while the row indexes
            // still match the view.
            var lstRem = new List<SeparatorFormat>();
            Format_BeginEdit();
            foreach (DataGridViewRow dgvRow in dgvFiles.SelectedRows)
                lstRem.Add(_cmdViewCollection[dgvRow.Index].SeparatorFormat);
            _editorCollection.Remove(lstRem);
            dgvFiles.ClearSelection();
            Format_EndEdit();
            GUI_Update();
        }

        private void tbbUp_Click(object sender, EventArgs e)
        {
            // The selection comes back sorted by ascending Ordinal, which the adjacency check
            // below depends on.
            var lstMove = Format_GetSelection();
            Format_BeginEdit();
            for (int i = 0; i < lstMove.Count; i++)
            {
                // An item moves up only if it is not already first and the previous selected item,
                // after that item's own move, is not directly above it. Example: selection 0,1,3
                // stays 0,1 and moves 3 to 2. Selection 2,3 becomes 1,2, so a block moves
                // together.
                var bMoveUp = lstMove[i].Ordinal > 0;
                if (i > 0)
                    bMoveUp = lstMove[i - 1].Ordinal != lstMove[i].Ordinal - 1;
                if (bMoveUp)
                    lstMove[i].MoveItem(-1);
            }
            Format_SetSelection(lstMove);
            Format_EndEdit();
        }

        private void tbbDown_Click(object sender, EventArgs e)
        {
            // Mirrors the Move Up logic, walking from the highest Ordinal downwards.
            var lstMove = Format_GetSelection();
            Format_BeginEdit();
            for (int i = lstMove.Count - 1; i >= 0; i--)
            {
                // The bottom limit is Count - 1. Example: with Count 5 and selection 3,4, item 4
                // cannot move and 3 stays below it.
                var bMoveDown = lstMove[i].Ordinal < _editorCollection.Count - 1;
                if (i < lstMove.Count - 1)
                    bMoveDown = lstMove[i + 1].Ordinal != lstMove[i].Ordinal + 1;
                if (bMoveDown)
                    lstMove[i].MoveItem(+1);
            }
            Format_SetSelection(lstMove);
            Format_EndEdit();
        }

        private void tbbAutoConfig_Click(object sender, EventArgs e)
        {
            // No BeginEdit is used here. The details are resynced and revalidated, and the buttons
            // updated, after the collection resets.
            _editorCollection.ResetDefaults();
            Format_SyncCurrent();
            Format_ValidateCurrent();
            GUI_Update();
        }

        private void dgvFiles_SelectionChanged(object sender, EventArgs e)
        {
            // Skipped during bulk edits and before a collection has been assigned.
            if (_bFormatsEditing)
                return;
            Format_SyncCurrent();
            Format_ValidateCurrent();
            GUI_Update();
        }

        private void dgvFiles_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
        }

        private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The chosen list entry's Value becomes the combo's text; the "None" entries carry
            // null, which becomes an empty string.
            var cbSender = sender as ComboBox;
            var selectedItem = cbSender.SelectedItem as ListEntry;
            if (selectedItem != null)
            {
                var val = string.Empty;
                if (!string.IsNullOrEmpty((string)selectedItem.Value))
                    val = (string)selectedItem.Value;
                // Queued with BeginInvoke so the assignment runs after the current event finishes.
                // The combo then shows the stored value, for example "," rather than the "Comma
                // (,)" label, and the Text binding passes it to the format.
                BeginInvoke(new SetComboText(UpdateComboText), cbSender, val);
            }
        }

        private void UpdateComboText(ComboBox cbTarget, string strValue)
        {
            cbTarget.Text = strValue;
        }

        void _cmdViewCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only added or changed items trigger revalidation of the name field; other list
            // changes are ignored.
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemChanged:
                    Format_ValidateCurrent();
                    break;
                default:
                    break;
            }
        }

        #endregion Individual Format

        #endregion Event Handlers

        #region Implementation

        #region Format Processing

        private List<SeparatorFormat> Format_GetSelection()
        {
            // SelectedRows is not in row order, so the formats are sorted by Ordinal to give the
            // ascending order the move handlers rely on.
            var lstIndexes = new List<SeparatorFormat>();
            foreach (DataGridViewRow dgvRow in dgvFiles.SelectedRows)
                lstIndexes.Add(_cmdViewCollection[dgvRow.Index].SeparatorFormat);
            lstIndexes.Sort((left, right) => { return left.Ordinal - right.Ordinal; });
            return lstIndexes;
        }

        private void Format_SetSelection(List<SeparatorFormat> lstMove)
        {
            // Every row is visited, selecting those whose format is in the list and deselecting
            // all others.
            foreach (DataGridViewRow dgvRow in dgvFiles.Rows)
                dgvRow.Selected = lstMove.Contains(_cmdViewCollection[dgvRow.Index].SeparatorFormat);
        }

        private void Format_BeginEdit()
        {
            _bFormatsEditing = true;
        }

        private void Format_EndEdit()
        {
            // Clearing the flag before the sync lets later SelectionChanged events be handled
            // again.
            _bFormatsEditing = false;
            Format_SyncCurrent();
        }

        private void Format_SyncCurrent()
        {
            // All old bindings are cleared first so controls stop writing to the previously
            // selected format. Details are bound only when exactly one row is selected; with zero
            // or several, the fields are blanked and disabled.
            var bEnabled = false;
            tbName.DataBindings.Clear();
            cbFieldSeparate.DataBindings.Clear();
            cbFieldOpen.DataBindings.Clear();
            cbFieldClose.DataBindings.Clear();
            cbAlwaysSurround.DataBindings.Clear();
            cbHasHeader.DataBindings.Clear();
            cbUseAsDefault.DataBindings.Clear();
            if (dgvFiles.SelectedRows.Count == 1)
            {
                _editorCmd = _cmdViewCollection[dgvFiles.SelectedRows[0].Index].SeparatorFormat;
                // Each binding updates the format on every property change. Only the Name binding
                // uses formatting and has a completion handler.
                var bndName = tbName.DataBindings.Add("Text", _editorCmd, "Name", true, DataSourceUpdateMode.OnPropertyChanged);
                cbFieldSeparate.DataBindings.Add("Text", _editorCmd, "FieldSeparate", false, DataSourceUpdateMode.OnPropertyChanged);
                cbFieldOpen.DataBindings.Add("Text", _editorCmd, "FieldOpen", false, DataSourceUpdateMode.OnPropertyChanged);
                cbFieldClose.DataBindings.Add("Text", _editorCmd, "FieldClose", false, DataSourceUpdateMode.OnPropertyChanged);
                cbAlwaysSurround.DataBindings.Add("Checked", _editorCmd, "AlwaysSurround", false, DataSourceUpdateMode.OnPropertyChanged);
                cbHasHeader.DataBindings.Add("Checked", _editorCmd, "IncludeHeader", false, DataSourceUpdateMode.OnPropertyChanged);
                cbUseAsDefault.DataBindings.Add("Checked", _editorCmd, "Default", false, DataSourceUpdateMode.OnPropertyChanged);
                // A fresh Binding is created on every sync, so the handler is attached to the new
                // binding each time.
                bndName.BindingComplete += bndName_BindingComplete;
                bEnabled = true;
            }
            else
            {
                _editorCmd = null;
                tbName.Text = string.Empty;
                cbFieldSeparate.Text = string.Empty;
                cbFieldOpen.Text = string.Empty;
                cbFieldClose.Text = string.Empty;
                cbAlwaysSurround.Checked = false;
                cbHasHeader.Checked = false;
                cbUseAsDefault.Checked = false;
            }
            tbName.Enabled = bEnabled;
            cbFieldSeparate.Enabled = bEnabled;
            cbFieldOpen.Enabled = bEnabled;
            cbFieldClose.Enabled = bEnabled;
            cbAlwaysSurround.Enabled = bEnabled;
            cbHasHeader.Enabled = bEnabled;
            cbUseAsDefault.Enabled = bEnabled;
        }

        private void Format_ValidateCurrent()
        {
            if (_editorCmd != null)
            {
                // An empty name turns the box light pink; otherwise it uses the normal window
                // colour.
                tbName.BackColor = !string.IsNullOrEmpty(tbName.Text) ? SystemColors.Window : Color.LightPink;
            }
            else
            {
                tbName.BackColor = SystemColors.Window;
            }
        }

        private void bndName_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            // A binding transfer that does not succeed is cancelled.
            if (e.BindingCompleteState != BindingCompleteState.Success)
                e.Cancel = true;
        }

        #endregion Format Processing

        #region Gui Processing

        /// <summary>
        /// Fills the three combos with label/value pairs, each headed by a "None" entry whose value
        /// is null. Open and close lists pair matching characters at the same positions, such as
        /// "(" with ")".
        /// </summary>
        private void GUI_Initialise()
        {
            cbFieldSeparate.Items.Add(new ListEntry("None", null));
            cbFieldSeparate.Items.Add(new ListEntry("Tab", "Tab"));
            cbFieldSeparate.Items.Add(new ListEntry("Space", "Spc"));
            cbFieldSeparate.Items.Add(new ListEntry("Comma (,)", ","));
            cbFieldSeparate.Items.Add(new ListEntry("Semicolon (;)", ";"));
            cbFieldSeparate.Items.Add(new ListEntry("Colon (:)", ":"));
            cbFieldSeparate.Items.Add(new ListEntry("Pipe (|)", "|"));

            cbFieldOpen.Items.Add(new ListEntry("None", null));
            cbFieldOpen.Items.Add(new ListEntry("Quote (\"-\")", "\""));
            cbFieldOpen.Items.Add(new ListEntry("Single Quote ('-')", "'"));
            cbFieldOpen.Items.Add(new ListEntry("Bracket ((-))", "("));
            cbFieldOpen.Items.Add(new ListEntry("Square Braket ([-])", "["));
            cbFieldOpen.Items.Add(new ListEntry("Curly Braket ({-})", "{"));

            cbFieldClose.Items.Add(new ListEntry("None", null));
            cbFieldClose.Items.Add(new ListEntry("Quote (\"-\")", "\""));
            cbFieldClose.Items.Add(new ListEntry("Single Quote ('-')", "'"));
            cbFieldClose.Items.Add(new ListEntry("Bracket ((-))", ")"));
            cbFieldClose.Items.Add(new ListEntry("Square Braket ([-])", "]"));
            cbFieldClose.Items.Add(new ListEntry("Curly Braket ({-})", "}"));
        }

        private void GUI_Update()
        {
            // Add is always enabled; Remove, Duplicate and the move buttons need at least one
            // selected row.
            var bFormatSelected = dgvFiles.SelectedRows.Count > 0;
            tbbAdd.Enabled = true;
            tbbRemove.Enabled = bFormatSelected;
            tbbDuplicate.Enabled = bFormatSelected;
            tbbUp.Enabled = bFormatSelected;
            tbbDown.Enabled = bFormatSelected;
        }

        #endregion Gui Processing

        #endregion Implementation
    }
}
