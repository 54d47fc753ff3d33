/*
 * A Windows Forms dialog that lets the user choose a delimited text file, previews its first rows
 * in a grid, and pairs each entry of a caller-supplied mapping collection with one of the file's
 * columns. On Load it builds a three-column mappings table with one row per mapping and then sets
 * default delimiters. Any change to the file name, the delimiters or the preview line count
 * re-reads the file through TextFile_Preview. Each preview rebuilds the source column list from
 * the file headers and re-resolves every row's choice, preferring a header whose name matches the
 * local name. Mapping rows and the collection share one order, so on Done the choice in row i
 * becomes the Destination of mapping i, and source entries are offset by one because a "<Not
 * mapped>" entry with ordinal -1 comes first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.IO;

using WelmeLio.Core.Text;
using WelmeLio.Core.Text.Gui;
using WelmeLio.Core.Text.Gui.TabularParser;

using WelmeLio.Core.Forms.Extensions;

using WelmeLio.Core.TextTable;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Helper;
using Details = WelmeLio.Core.TextTable.TableReader.TabularParser.Details;

using WelmeLio.Core.IO;

namespace WelmeLio.Core.Text.Gui.Dialogs {
    /// <summary>
    /// Go through the steps of importing a file
    /// </summary>
    public class TextDataImportDialog : Form {
        /// <summary>
        /// Created only in the Load handler. While it is null, TextFile_Preview skips reading, so a
        /// FileName set before the dialog is shown loads nothing at that point and leaves Done
        /// disabled.
        /// </summary>
        private DataTable m_dttbPreview;

        /// <summary>
        /// Bound to the mappings grid, with columns Required, LocalName and MappedSource and one
        /// row per mapping in the same order as m_mcMappings. MappedSource holds a file column
        /// ordinal, or -1 for unmapped.
        /// </summary>
        private DataTable m_dttbMappings;

        /// <summary>
        /// The caller fills this through Mappings before the dialog loads, because rows are copied
        /// from it only once, at Load. btnDone_Click writes each Destination back into it.
        /// </summary>
        private Collections.MappingCollection m_mcMappings = new Collections.MappingCollection();

        /// <summary>
        /// After each rebuild, entry 0 is the "&lt;Not mapped&gt;" column with ordinal -1, so the
        /// column with ordinal k sits at index k + 1. The list also supplies the items of the
        /// mappings grid's combo box column.
        /// </summary>
        private List<Collections.Mapping.Column> m_lstSourceColumns = new List<Collections.Mapping.Column>();

        /// <summary>
        /// The limit is in KB. MaxCellSize keeps it between 1 and 1024, and it is multiplied by
        /// 1024 before it reaches the cell parser.
        /// </summary>
        private int m_maxCellSize = 128;

        public TextDataImportDialog() {
            // Only builds the controls. The data tables and mapping rows are created in the Load
            // handler.
            InitializeComponent();
        }

        /* public properties ---------------------------------------------- */

        /// <summary>
        /// Get the field mapping collection
        /// </summary>
        public Collections.MappingCollection Mappings {
            get {
                // Returns the live collection, so mappings added to it before the dialog is shown
                // become rows in the grid.
                return m_mcMappings;
            }
        }

        /// <summary>
        /// Get and Set the currently selected file name
        /// </summary>
        public string FileName {
            get { return tbxFileName.Text; }
            // Assigning the text raises TextChanged, which re-runs the preview.
            set { tbxFileName.Text = value; }
        }

        /// <summary>
        /// Get and Set the current file filter for the file selection dialog
        /// </summary>
        public string FileFilter {
            get { return openFileDialog.Filter; }
            // When this is left empty, the Browse button fills in a default filter for CSV, text,
            // log and all files.
            set { openFileDialog.Filter = value; }
        }

        /// <summary>
        /// Get the flag indicating if the file has a header row at the start
        /// </summary>
        public bool HasHeader {
            // Read live from the delimiter control, which Load sets to true.
            get { return textDelimeterControl.HasHeader; }
        }

        /// <summary>
        /// Get and Set the maximum size of any cell, in KB
        /// </summary>
        public int MaxCellSize {
            get { return m_maxCellSize; }
            set {
                // Clamps to the range 1 to 1024: 0 becomes 1, 2000 becomes 1024, and 128 stays
                // 128.
                value = Math.Max(1, value);
                value = Math.Min(1024, value);
                m_maxCellSize = value;
            }
        }

        /// <summary>
        /// Create a Text Data Reader instance for this import operation
        /// </summary>
        /// <returns></returns>
        public TextDataReader CreateReader() {
            // The default of 128 KB is passed as 131072. Returns null when the named file does not
            // exist. The caller owns the reader and must dispose it, as TextFile_Preview does.
            return TextFile_CreateDataReader(m_maxCellSize * 1024);
        }

        /// <summary>
        /// Create a TokenSet instance for this import operation
        /// </summary>
        /// <returns></returns>
        public DelimeterSet CreateTokenSet() {
            // Built from the delimiter control's values at the time of the call, so calling it
            // after the dialog closes gives the user's final separators.
            return TextFile_CreateTokenSet();
        }

        /* control event handlers ----------------------------------------- */

        /// <summary>
        /// Configure the GUI
        /// </summary>
        private void TextDataImportDialog_Load(object sender, EventArgs e) {
            // Takes the owner's icon when the dialog is shown with an owner; otherwise no icon is
            // shown.
            if (Owner != null) {
                this.Icon = Owner.Icon;
            }
            else {
                this.ShowIcon = false;
            }

            // initialize local variables
            m_dttbPreview = new DataTable("Preview");

            // initialize the data grid views
            dgvPreview.DoubleBuffered(true);
            dgMappings.DoubleBuffered(true);

            // Preview columns are added by Mappings_ApplySourceSchema and bound to the DataTable
            // by column name, so automatic column generation is turned off.
            dgvPreview.AutoGenerateColumns = false;

            // The order matters. The table must exist and be bound before ApplySourceSchema reads
            // its rows and the combo column. Null headers leave only the "<Not mapped>" entry, so
            // default ordinals are not checked against any file yet. SizeToContent does nothing
            // until rows have been added.
            Mappings_Initialise();
            Mappings_ApplySourceSchema(null);
            Mappings_UpdateSource();
            Mappings_SizeToContent();

            // initialize the GUI to a known state
            GUI_Initialise();

            // Before any file is read, Done is enabled only when there are no rows or every
            // required row already has a default other than -1.
            GUI_Update();
        }

        /// <summary>
        /// Close the form and return DialogResult.OK, apply the mappings to the target
        /// </summary>
        private void btnDone_Click(object sender, EventArgs e) {
            // Checked again here because TextFile_Preview enables Done whenever rows were read,
            // whatever the state of the required mappings.
            if (GUI_HaveRequiredFields()) {
                for (int i = 0; i < m_dttbMappings.Rows.Count; i++) {
                    // Row i matches m_mcMappings[i] because Mappings_UpdateSource added the rows
                    // in collection order.
                    int mappedSource = (int)m_dttbMappings.Rows[i]["MappedSource"];

                    if (mappedSource != -1) {
                        // The index is shifted by one for the "<Not mapped>" entry: MappedSource 2
                        // selects list index 3, which is the file column with ordinal 2.
                        m_mcMappings[i].Destination = m_lstSourceColumns[mappedSource + 1];
                    }
                    else {
                        m_mcMappings[i].Destination = null;
                    }
                }

                DialogResult = DialogResult.OK;

                Close();
            }
            else {
                MessageBox.Show("There are field mappings missing !", "Test Data Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Focus returns to the mappings grid so the user can fill in the missing required
                // rows.
                dgMappings.Focus();
            }
        }

        /// <summary>
        /// Close the form and return DialogResult.Cancel, discard the mappings
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;

            Close();
        }

        /// <summary>
        /// Show the browse dialog to select a file, update and re-load the preview and field mapping table
        /// </summary>
        private void btnFile_Click(object sender, EventArgs e) {
            // Only a missing filter is replaced, so a filter set through FileFilter is kept.
            if (string.IsNullOrEmpty(openFileDialog.Filter)) {
                openFileDialog.Filter = "CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|Log files (*.log)|*.log|All files (*.*)|*.*";
            }

            // The browser starts from the file name currently typed.
            openFileDialog.FileName = tbxFileName.Text;

            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                // Assigning the name raises TextChanged and a new preview. A cancelled browse
                // leaves the file and the preview unchanged.
                tbxFileName.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// On file name change load the file into the preview and
        /// enable/disable the done button
        /// </summary>
        private void tbxFileName_TextChanged(object sender, EventArgs e) {
            TextFile_Preview();
        }

        /// <summary>
        /// On separators toggle, toggle the visibility and image of show separators button
        /// </summary>
        private void btnSeparators_Click(object sender, EventArgs e) {
            // VisibleChanged then swaps the button image to match.
            textDelimeterControl.Visible = !textDelimeterControl.Visible;
        }

        /// <summary>
        /// Update the image of the separators button to match the visibility of the delimiter control
        /// </summary>
        private void textDelimeterControl_VisibleChanged(object sender, EventArgs e) {
            btnSeparators.Image = textDelimeterControl.Visible ? Properties.Resources.DataContainer_MovePreviousHS : Properties.Resources.DataContainer_MoveNextHS;
        }

        private void textDelimeterControl_DelimetersChanged(object sender, EventArgs e) {
            // New separators or a changed header flag can change the columns, so the whole preview
            // and mapping resolution is redone.
            TextFile_Preview();
        }

        /// <summary>
        /// Number of preview lines changed
        /// </summary>
        private void nudPreviewLines_ValueChanged(object sender, EventArgs e) {
            // Re-reads the file from the start rather than appending rows.
            TextFile_Preview();
        }

        /// <summary>
        /// Mouse was clicked on the column header, set the current mapping column to that clicked
        /// </summary>
        private void dgvPreview_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            if (dgMappings.CurrentRow != null) {
                // Preview grid columns are added in header ordinal order, so the clicked column
                // index equals the file column ordinal stored in MappedSource, which is column 2.
                m_dttbMappings.Rows[dgMappings.CurrentRow.Index][2] = e.ColumnIndex;
            }
        }

        /* Error Trapping */

        /// <summary>
        /// Datagrid error trapping, required because by a default 'bug' with datagridviews and unbound combobox columns.
        /// </summary>
        private void dgMappings_DataError(object sender, DataGridViewDataErrorEventArgs e) {
            // Handling this event stops the grid from showing its default error dialog when a
            // combo cell value is not found among the combo items.
            DataGridViewRow row = ((DataGridView)sender).Rows[e.RowIndex];
            DataGridViewCell cell = row.Cells[e.ColumnIndex];
        }

        /// <summary>
        /// Mapping combo box cell value changed - update status of the button
        /// </summary>
        private void dgMappings_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            // Any change to a mapping re-evaluates whether Done can be enabled.
            GUI_Update();
        }

        /// <summary>
        /// Source column is modified - update the mappings
        /// </summary>
        private void dgMappings_CellEndEdit(object sender, DataGridViewCellEventArgs e) {

        }

        /* private class methods ------------------------------------------ */

        /// <summary>
        /// Update the enabled status of the ok button
        /// </summary>
        private void GUI_Update() {
            bool bHaveReqFields = GUI_HaveRequiredFields();
            bool bHaveSetFields = GUI_CountSetFields() > 0;

            // Done needs every required row mapped and at least one row mapped. For example, two
            // optional rows both at -1 give a count of 0 and keep Done disabled.
            btnDone.Enabled = bHaveReqFields & bHaveSetFields;
        }

        /// <summary>
        /// Initialize the GUI to a known state
        /// </summary>
        private void GUI_Initialise() {
            // Defaults are a comma separator, double-quote field delimiters and a header row. The
            // token set and reader pick these up on the next preview.
            textDelimeterControl.FieldSeparate  = ",";
            textDelimeterControl.FieldOpen      = "\"";
            textDelimeterControl.FieldClose     = "\"";
            textDelimeterControl.HasHeader      = true;
        }

        private bool GUI_HaveRequiredFields() {
            // Before Load builds the table there is nothing to check, so the result is false.
            if (m_dttbMappings == null)
                return false;

            bool bMissingReqField = false;

            foreach (DataRow row in m_dttbMappings.Rows) {
                // Stops at the first required row still at -1. With no rows the method returns
                // true.
                if ((bool)row["Required"] == true && (int)row["MappedSource"] == -1) {
                    bMissingReqField = true;
                    break;
                }
            }

            return !bMissingReqField;
        }

        private int GUI_CountSetFields() {
            if (m_dttbMappings == null)
                return m_lstSourceColumns.Count;

            if (m_dttbMappings.Rows.Count == 0)
                return m_lstSourceColumns.Count;

            int iMappedCount = 0;

            foreach (DataRow row in m_dttbMappings.Rows) {
                // Counts the rows whose choice is anything other than the -1 sentinel.
                if ((int)row["MappedSource"] != -1)
                    iMappedCount++;
            }

            return iMappedCount;
        }

        /// <summary>
        /// Initialise the mappings table
        /// </summary>
        private void Mappings_Initialise() {
            m_dttbMappings = new DataTable("Mappings");

            DataColumn dtclReq = new DataColumn("Required", typeof(bool));

            dtclReq.AllowDBNull = false;
            // Required only reflects the mapping's flag and cannot be edited in the grid.
            dtclReq.ReadOnly = true;

            m_dttbMappings.Columns.Add(dtclReq);

            DataColumn dtclNme = new DataColumn("LocalName", typeof(string));

            dtclNme.AllowDBNull = false;

            m_dttbMappings.Columns.Add(dtclNme);

            DataColumn dtclMap = new DataColumn("MappedSource", typeof(int));

            dtclMap.AllowDBNull = false;
            // -1 matches the ordinal of the "<Not mapped>" entry, so a new row shows as unmapped
            // in the combo box.
            dtclMap.DefaultValue = -1;

            m_dttbMappings.Columns.Add(dtclMap);

            // Binding by name works because the grid's predefined columns use these names as their
            // DataPropertyName.
            dgMappings.DataSource = m_dttbMappings;
        }

        /// <summary>
        /// Update the source columns to include the new mappings
        /// </summary>
        private void Mappings_UpdateSource() {
            // Runs only at Load, so mappings added to the collection later get no rows.
            if (m_mcMappings.Count > 0) {
                foreach (Collections.Mapping mapping in m_mcMappings) {
                    DataRow newRow = m_dttbMappings.NewRow();

                    newRow["Required"]      = mapping.Required;
                    newRow["LocalName"]     = mapping.Source.Name;
                    // The mapping's Default is taken as a file column ordinal. It is only checked
                    // against real headers on the next preview.
                    newRow["MappedSource"]  = mapping.Default;

                    m_dttbMappings.Rows.Add(newRow);
                }

                dgMappings.AutoResizeColumns();
            }
            else {
                // With no mappings to edit, the mappings panel is collapsed and hidden.
                splitContainer.Panel2Collapsed = true;
                splitContainer.Panel2.Visible = false;
            }
        }

        /// <summary>
        /// Mappings must be recreated everytime the source schema changes, try to keep the user
        /// selected mappings (this is achieved by caching the current mappings before the schema
        /// changes, and then using them to determine what mapping should be applied
        /// </summary>
        private void Mappings_ApplySourceSchema(Details.HeaderCollection ccHeaderCols) {
            // Cleared first so that repeated previews do not pile up grid columns or source
            // entries.
            dgvPreview.Columns.Clear();
            m_lstSourceColumns.Clear();

            // The sentinel entry goes at index 0. Its ordinal, -1, is the unmapped value used
            // throughout.
            m_lstSourceColumns.Add(new Collections.Mapping.Column("<Not mapped>", -1));

            if (ccHeaderCols != null) {
                DataGridViewColumn grdColumn;

                // add preview columns and mapping columns
                for (int ordinal = 0; ordinal < ccHeaderCols.Count; ordinal++) {
                    Details.Header col = ccHeaderCols[ordinal];

                    // Sorting is turned off, so a header click only sets the mapping through
                    // dgvPreview_ColumnHeaderMouseClick.
                    grdColumn = new DataGridViewTextBoxColumn() {
                        Name = col.Name,
                        HeaderText = col.Name,
                        DataPropertyName = col.Name,
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                    };

                    dgvPreview.Columns.Add(grdColumn);

                    // create the source column
                    m_lstSourceColumns.Add(new Collections.Mapping.Column(col.Name, ordinal));
                }

                for (int row = 0; row < m_dttbMappings.Rows.Count; row++) {
                    DataRow rowDown = m_dttbMappings.Rows[row];

                    int intCurrentDef   = (int)rowDown["MappedSource"];
                    string strRequired  = (string)rowDown["LocalName"];

                    // Example with headers Id and Name: a row at ordinal 5 is reset to -1 here. A
                    // row whose local name is "name" then becomes 1, whatever its earlier value.
                    if (intCurrentDef >= ccHeaderCols.Count)
                        intCurrentDef = -1;

                    // A file column whose name matches the local name, ignoring case, overrides
                    // the current choice. Otherwise the earlier value is kept, unless that
                    // ordinal no longer exists in the new file, in which case it becomes -1.
                    rowDown["MappedSource"] = FindMappedColumn(strRequired, intCurrentDef);
                }
            }

            // refresh the column data source
            DataGridViewComboBoxColumn dgvColMaps = (DataGridViewComboBoxColumn)dgMappings.Columns[2];

            // Column 2 is the Mapped Source combo column. Using Ordinal as an int ValueMember
            // makes each cell value the same integer stored in MappedSource, while Name is what
            // the user sees.
            dgvColMaps.DataSource = m_lstSourceColumns;
            dgvColMaps.ValueMember = "Ordinal";
            dgvColMaps.ValueType = typeof(int);
            dgvColMaps.DisplayMember = "Name";
        }

        /// <summary>
        /// Attempt to size the splitter such that the mapping columns are displayed
        /// (almost) entirely and the preview is cut short
        /// </summary>
        private void Mappings_SizeToContent() {
            // Nothing happens while the mappings grid has no rows. Otherwise the splitter moves so
            // the right panel fits the visible mapping columns. With a 595 pixel container, a 6
            // pixel splitter, the 3 pixel offset and 300 pixels of columns, the distance is 286.
            // Wider columns push the result down, and it is then raised to Panel1MinSize.
            if (dgMappings.Rows.Count > 0) {
                // calculate total column width
                int iDesiredWidth = 0;

                for (int i = 0; i < dgMappings.ColumnCount; i++) {
                    if (dgMappings.Columns[i].Visible)
                        iDesiredWidth += dgMappings.Columns[i].Width;
                }

                // magic number to make it neat
                int iDesiredOffset = 3;

                // comensate for vscrollbar if its there
                if (dgMappings.HasVScrollBar()) {
                    // Reserves room for the vertical scrollbar when the mappings grid shows one.
                    iDesiredOffset += SystemInformation.VerticalScrollBarWidth;
                }

                // calculate desired splitter distance based on enclosing control size
                int iDesiredDistance = splitContainer.Width - splitContainer.SplitterWidth - iDesiredOffset - iDesiredWidth;

                // ensure that the size can accomodate the control and valid for the splitter argument
                splitContainer.SplitterDistance = Math.Max(iDesiredDistance, splitContainer.Panel1MinSize);
            }
        }

        /// <summary>
        /// Attempt to preview the file lines
        /// </summary>
        /// <returns>The number of lines to read from the file, 0 if a load error occurred</returns>
        private int TextFile_Preview() {
            int intRow = 0;
            int intCols = 0;
            // The row limit comes from the spinner. A value of 0 previews no rows and leaves Done
            // disabled.
            int intMaxRows = (int)nudPreviewLines.Value;

            TextDataReader textReader = null;

            if (m_dttbPreview != null) {
                // The grid is unbound before the table is emptied and rebound only after the table
                // has been refilled.
                dgvPreview.DataSource = null;

                m_dttbPreview.Rows.Clear();
                m_dttbPreview.Columns.Clear();

                try {
                    this.Cursor = Cursors.WaitCursor;

                    // initialize the text data reader needed for preview
                    textReader = TextFile_CreateDataReader(m_maxCellSize * 1024);

                    // parse headings and update the file preview DataTable and get source mappings
                    if (textReader != null) {
                        // Runs before the table schema is built, so the grid columns, the source
                        // list and the mapping choices all follow the new headers.
                        Mappings_ApplySourceSchema(textReader.Headers);

                        // populate the datatable schema
                        foreach (Details.Header col in textReader.Headers) {
                            DataColumn dcInput = new DataColumn();

                            // Each preview column is a string column named after its header, which
                            // matches the DataPropertyName its grid column received.
                            dcInput.ColumnName = col.Name;
                            dcInput.DataType = typeof(string);

                            m_dttbPreview.Columns.Add(dcInput);

                            intCols++;
                        }

                        // preview the number of rows the user wants or eof is reached
                        while (textReader.Read() && intRow < intMaxRows) {
                            // Each record read, up to the row limit or the end of the data,
                            // becomes one preview row.
                            DataRow drOutput = m_dttbPreview.NewRow();

                            // Copies only as many fields as both the record and the schema have. A
                            // short record leaves the later cells empty, and extra fields are
                            // dropped.
                            for (int i = 0; i < textReader.FieldCount && i < m_dttbPreview.Columns.Count; i++) {
                                drOutput[i] = textReader[i];
                            }

                            m_dttbPreview.Rows.Add(drOutput);

                            intRow++;
                        }

                        // Rebinding shows the new rows. The columns are then sized to their
                        // content and the splitter is moved to fit the mapping columns.
                        dgvPreview.DataSource = m_dttbPreview;
                        dgvPreview.AutoResizeColumns();

                        dgMappings.AutoResizeColumns();

                        Mappings_SizeToContent();
                    }
                }
                catch (Exception) {
                }
                finally {
                    // Runs even when reading throws. Any exception is swallowed, and the counts
                    // reached so far still decide the Done button below.
                    if (textReader != null)
                        textReader.Dispose();

                    this.Cursor = Cursors.Default;
                }
            }

            // Here Done depends only on having read at least one row with at least one column.
            // Required mappings are checked again when Done is clicked.
            if (intRow > 0 && intCols > 0) {
                btnDone.Enabled = true;
            }
            else {
                btnDone.Enabled = false;
            }

            // Returns the number of preview rows read.
            return intRow;
        }

        private TextDataReader TextFile_CreateDataReader(int maxCellSize) {
            TextDataReader textReader = null;

            string fileName = tbxFileName.Text;

            // A missing or empty file name gives null, which TextFile_Preview treats as nothing to
            // show.
            if (File.Exists(fileName)) {
                var tokenSet = TextFile_CreateTokenSet();

                // The header flag and the cell size limit are applied to each new reader, so every
                // preview and every CreateReader call uses the current settings.
                textReader = new TextDataReader(fileName, CellParserFactory.FromTokenSet(tokenSet, maxCellSize), textDelimeterControl.HasHeader);
            }

            return textReader;
        }

        /// <summary>
        /// Create the delimiter token set.
        /// </summary>
        private DelimeterSet TextFile_CreateTokenSet() {
            // Each of the control's strings goes through DelimeterSet.DecodeChar. Load sets them
            // to a comma and double quotes.
            return new DelimeterSet() {
                FieldOpen       = DelimeterSet.DecodeChar(textDelimeterControl.FieldOpen),
                FieldClose      = DelimeterSet.DecodeChar(textDelimeterControl.FieldClose),
                FieldSeparate   = DelimeterSet.DecodeChar(textDelimeterControl.FieldSeparate),
            };
        }

        private int FindMappedColumn(string strName, int intDefault) {
            // A case-insensitive ordinal comparison where the first match wins. The search also
            // covers the "<Not mapped>" entry.
            Collections.Mapping.Column srcCol = m_lstSourceColumns.Find((Collections.Mapping.Column mapping) => {
                return string.Compare(mapping.Name, strName, StringComparison.OrdinalIgnoreCase) == 0;
            });

            if (srcCol != null)
                return srcCol.Ordinal;

            // With no match, the caller's value is kept, and it may already have been reset to -1.
            return intDefault;
        }

        /// <summary>
        /// Remember to dispose of the tooltip if it exists
        /// </summary>
        protected override void Dispose(bool disposing) {
            // components owns the tooltip, so disposing it disposes the tooltip as well.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/* Boilerplate */

        private System.ComponentModel.IContainer components;

        private Button btnCancel;
        private OpenFileDialog openFileDialog;
        private Button btnDone;
        private Button btnFile;
        private TextBox tbxFileName;
        private NumericUpDown nudPreviewLines;
        private ToolTip toolTip;
        private Label label2;
        private Label label3;
        private DataGridView dgMappings;
        private DataGridViewCheckBoxColumn dgvcRequired;
        private DataGridViewTextBoxColumn dgvcLocalName;
        /// <summary>
        /// Index 2 of dgMappings. Mappings_ApplySourceSchema binds its item list to the source
        /// columns.
        /// </summary>
        private DataGridViewComboBoxColumn dgvcMappedSource;
        private DataGridView dgvPreview;
        private WelmeLio.Core.Forms.Controls.LabelRounded label5;
        private WelmeLio.Core.Forms.Controls.LabelRounded label6;
        private SplitContainer splitContainer;
        private TextDelimeterControl textDelimeterControl;
        private Button btnSeparators;

        /// <summary>
        /// Builds the controls and layout. Cancel is both the CancelButton and a
        /// DialogResult.Cancel button, and Done is the AcceptButton. The mappings panel is the
        /// fixed side of the split container, the preview line spinner starts at 20 in steps of 5,
        /// and the delimiter control starts hidden.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.label3 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.btnDone = new System.Windows.Forms.Button();
            this.nudPreviewLines = new System.Windows.Forms.NumericUpDown();
            this.btnFile = new System.Windows.Forms.Button();
            this.tbxFileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dgMappings = new System.Windows.Forms.DataGridView();
            this.dgvcRequired = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dgvcLocalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvcMappedSource = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.dgvPreview = new System.Windows.Forms.DataGridView();
            this.label5 = new WelmeLio.Core.Forms.Controls.LabelRounded();
            this.label6 = new WelmeLio.Core.Forms.Controls.LabelRounded();
            this.btnSeparators = new System.Windows.Forms.Button();
            this.textDelimeterControl = new WelmeLio.Core.Text.Gui.TabularParser.TextDelimeterControl();
            ((System.ComponentModel.ISupportInitialize)(this.nudPreviewLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgMappings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(21, 46);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(76, 16);
            this.label3.TabIndex = 11;
            this.label3.Text = "Preview Lines";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(450, 357);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDone
            // 
            this.btnDone.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnDone.Location = new System.Drawing.Point(531, 357);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(76, 23);
            this.btnDone.TabIndex = 11;
            this.btnDone.Text = "Done";
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // nudPreviewLines
            // 
            this.nudPreviewLines.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudPreviewLines.Location = new System.Drawing.Point(103, 42);
            this.nudPreviewLines.Name = "nudPreviewLines";
            this.nudPreviewLines.Size = new System.Drawing.Size(44, 20);
            this.nudPreviewLines.TabIndex = 7;
            this.toolTip.SetToolTip(this.nudPreviewLines, "Enter the number of line of the import file to preview.");
            this.nudPreviewLines.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.nudPreviewLines.ValueChanged += new System.EventHandler(this.nudPreviewLines_ValueChanged);
            // 
            // btnFile
            // 
            this.btnFile.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnFile.Location = new System.Drawing.Point(531, 12);
            this.btnFile.Name = "btnFile";
            this.btnFile.Size = new System.Drawing.Size(75, 23);
            this.btnFile.TabIndex = 2;
            this.btnFile.Text = "Browse...";
            this.toolTip.SetToolTip(this.btnFile, "Click to browse for the import text file.");
            this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
            // 
            // tbxFileName
            // 
            this.tbxFileName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.tbxFileName.Location = new System.Drawing.Point(103, 12);
            this.tbxFileName.Name = "tbxFileName";
            this.tbxFileName.Size = new System.Drawing.Size(422, 20);
            this.tbxFileName.TabIndex = 1;
            this.toolTip.SetToolTip(this.tbxFileName, "Enter the path of the file to import, or click Browse to select a file.");
            this.tbxFileName.TextChanged += new System.EventHandler(this.tbxFileName_TextChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(21, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 16);
            this.label2.TabIndex = 10;
            this.label2.Text = "File Name";
            // 
            // dgMappings
            // 
            this.dgMappings.AllowUserToAddRows = false;
            this.dgMappings.AllowUserToDeleteRows = false;
            this.dgMappings.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.dgMappings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvcRequired,
            this.dgvcLocalName,
            this.dgvcMappedSource});
            this.dgMappings.Location = new System.Drawing.Point(0, 27);
            this.dgMappings.Name = "dgMappings";
            this.dgMappings.RowHeadersVisible = false;
            this.dgMappings.Size = new System.Drawing.Size(341, 254);
            this.dgMappings.TabIndex = 9;
            this.toolTip.SetToolTip(this.dgMappings, "Align the required fields with the import file fields.");
            this.dgMappings.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgMappings_CellEndEdit);
            this.dgMappings.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgMappings_CellValueChanged);
            this.dgMappings.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgMappings_DataError);
            // 
            // dgvcRequired
            // 
            this.dgvcRequired.DataPropertyName = "Required";
            this.dgvcRequired.HeaderText = "Required";
            this.dgvcRequired.Name = "dgvcRequired";
            this.dgvcRequired.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dgvcLocalName
            // 
            this.dgvcLocalName.DataPropertyName = "LocalName";
            this.dgvcLocalName.HeaderText = "Local Name";
            this.dgvcLocalName.Name = "dgvcLocalName";
            this.dgvcLocalName.ReadOnly = true;
            // 
            // dgvcMappedSource
            // 
            this.dgvcMappedSource.DataPropertyName = "MappedSource";
            this.dgvcMappedSource.HeaderText = "Mapped Source";
            this.dgvcMappedSource.Name = "dgvcMappedSource";
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Location = new System.Drawing.Point(12, 70);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.dgvPreview);
            this.splitContainer.Panel1.Controls.Add(this.label5);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.dgMappings);
            this.splitContainer.Panel2.Controls.Add(this.label6);
            this.splitContainer.Size = new System.Drawing.Size(595, 281);
            this.splitContainer.SplitterDistance = 248;
            this.splitContainer.SplitterWidth = 6;
            this.splitContainer.TabIndex = 13;
            // 
            // dgvPreview
            // 
            this.dgvPreview.AllowUserToAddRows = false;
            this.dgvPreview.AllowUserToDeleteRows = false;
            this.dgvPreview.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.dgvPreview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPreview.Location = new System.Drawing.Point(0, 27);
            this.dgvPreview.Name = "dgvPreview";
            this.dgvPreview.ReadOnly = true;
            this.dgvPreview.Size = new System.Drawing.Size(248, 254);
            this.dgvPreview.TabIndex = 0;
            this.dgvPreview.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvPreview_ColumnHeaderMouseClick);
            // 
            // label5
            // 
            this.label5.Angle = 0.5F;
            this.label5.BackColor = System.Drawing.Color.Lavender;
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label5.Contrast = 0.5F;
            this.label5.Direction = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(248, 24);
            this.label5.TabIndex = 15;
            this.label5.Text = "File Preview";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label6
            // 
            this.label6.Angle = 0.5F;
            this.label6.BackColor = System.Drawing.Color.Thistle;
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label6.Contrast = 0.5F;
            this.label6.Direction = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.label6.Dock = System.Windows.Forms.DockStyle.Top;
            this.label6.Location = new System.Drawing.Point(0, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(341, 24);
            this.label6.TabIndex = 16;
            this.label6.Text = "Column Mappings";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnSeparators
            // 
            this.btnSeparators.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnSeparators.Image = global::WelmeLio.Core.Text.Gui.Properties.Resources.DataContainer_MoveNextHS;
            this.btnSeparators.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSeparators.Location = new System.Drawing.Point(153, 41);
            this.btnSeparators.Name = "btnSeparators";
            this.btnSeparators.Size = new System.Drawing.Size(75, 23);
            this.btnSeparators.TabIndex = 18;
            this.btnSeparators.Text = "Separators";
            this.btnSeparators.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSeparators.UseVisualStyleBackColor = true;
            this.btnSeparators.Click += new System.EventHandler(this.btnSeparators_Click);
            // 
            // textDelimeterControl
            // 
            this.textDelimeterControl.AlwaysSurround = false;
            this.textDelimeterControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDelimeterControl.FieldClose = "";
            this.textDelimeterControl.FieldOpen = "";
            this.textDelimeterControl.FieldSeparate = "";
            this.textDelimeterControl.HasHeader = false;
            this.textDelimeterControl.HasHeaderText = "First row is a header row";
            this.textDelimeterControl.Location = new System.Drawing.Point(227, 41);
            this.textDelimeterControl.Name = "textDelimeterControl";
            this.textDelimeterControl.Padding = new System.Windows.Forms.Padding(2);
            this.textDelimeterControl.ShowAlwaysSurround = false;
            this.textDelimeterControl.Size = new System.Drawing.Size(219, 110);
            this.textDelimeterControl.TabIndex = 17;
            this.textDelimeterControl.Visible = false;
            this.textDelimeterControl.DelimetersChanged += new System.EventHandler(this.textDelimeterControl_DelimetersChanged);
            this.textDelimeterControl.VisibleChanged += new System.EventHandler(this.textDelimeterControl_VisibleChanged);
            // 
            // TextDataImportDialog
            // 
            this.AcceptButton = this.btnDone;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(619, 392);
            this.Controls.Add(this.btnSeparators);
            this.Controls.Add(this.textDelimeterControl);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.nudPreviewLines);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbxFileName);
            this.Controls.Add(this.btnFile);
            this.Controls.Add(this.label2);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "TextDataImportDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Tabular File Import";
            this.Load += new System.EventHandler(this.TextDataImportDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudPreviewLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgMappings)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
