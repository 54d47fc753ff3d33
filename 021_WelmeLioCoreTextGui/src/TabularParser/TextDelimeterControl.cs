/*
 * A WinForms user control that lays out three editable combo boxes and two check boxes in a
 * two-column table. Every public property reads or writes one of those controls directly, and
 * their change events all go through Delimeter_Changed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelmeLio.Core.Text.Gui.TabularParser
{
	/// <summary>
	/// Edits the delimiters of a text table: field separator, field open and close characters (as
	/// the names DelimeterSet.DecodeChar reads, such as "Tab" or ","), whether the first row is a
	/// header and, when shown, whether fields are always surrounded. Every change raises
	/// DelimetersChanged.
	/// </summary>
	public class TextDelimeterControl : UserControl
	{
		private TableLayoutPanel tableLayoutPanel;
		private Label lblFieldSeparate;
		private Label lblFieldOpen;
		private Label lblFieldClose;
		private ComboBox cbFieldSeparate;
		private ComboBox cbFieldOpen;
		private ComboBox cbFieldClose;
		private CheckBox cbHasHeader;
		private CheckBox cbAlwaysSurround;
		/// <summary>
		/// Kept apart from cbAlwaysSurround.Visible, which reads false while this control is not
		/// shown, so the getter returns what was last set.
		/// </summary>
		private bool _bShowAlwaysSurround = true;

		public TextDelimeterControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Raised both for user edits and for setting a property to a new value from code, since
		/// both fire the underlying TextChanged or CheckedChanged.
		/// </summary>
		public event EventHandler DelimetersChanged;

		[DefaultValue("")]
		public string FieldSeparate
		{
			get { return cbFieldSeparate.Text; }
			set { cbFieldSeparate.Text = value; }
		}

		[DefaultValue("")]
		public string FieldOpen
		{
			get { return cbFieldOpen.Text; }
			set { cbFieldOpen.Text = value; }
		}

		[DefaultValue("")]
		public string FieldClose
		{
			get { return cbFieldClose.Text; }
			set { cbFieldClose.Text = value; }
		}

		[DefaultValue(false)]
		public bool HasHeader
		{
			get { return cbHasHeader.Checked; }
			set { cbHasHeader.Checked = value; }
		}

		/// <summary>
		/// The caption of the header check box. Changing it raises no event.
		/// </summary>
		public string HasHeaderText
		{
			get { return cbHasHeader.Text; }
			set { cbHasHeader.Text = value; }
		}

		[DefaultValue(false)]
		public bool AlwaysSurround
		{
			get { return cbAlwaysSurround.Checked; }
			set { cbAlwaysSurround.Checked = value; }
		}

		[DefaultValue(true)]
		public bool ShowAlwaysSurround
		{
			get { return _bShowAlwaysSurround; }
			set { _bShowAlwaysSurround = value; cbAlwaysSurround.Visible = value; }
		}

		protected virtual void OnDelimetersChanged(EventArgs e)
		{
			DelimetersChanged?.Invoke(this, e);
		}

		private void Delimeter_Changed(object sender, EventArgs e)
		{
			OnDelimetersChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Labels sit in column 0 and combo boxes in column 1 for rows 0 to 2. The check boxes span
		/// both columns in rows 3 and 4, and the last, percent-sized row takes the spare height.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new TableLayoutPanel();
			this.lblFieldSeparate = new Label();
			this.lblFieldOpen = new Label();
			this.lblFieldClose = new Label();
			this.cbFieldSeparate = new ComboBox();
			this.cbFieldOpen = new ComboBox();
			this.cbFieldClose = new ComboBox();
			this.cbHasHeader = new CheckBox();
			this.cbAlwaysSurround = new CheckBox();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.lblFieldSeparate, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.cbFieldSeparate, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.lblFieldOpen, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.cbFieldOpen, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.lblFieldClose, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.cbFieldClose, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.cbHasHeader, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.cbAlwaysSurround, 0, 4);
			this.tableLayoutPanel.SetColumnSpan(this.cbHasHeader, 2);
			this.tableLayoutPanel.SetColumnSpan(this.cbAlwaysSurround, 2);
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 6;
			for (int i = 0; i < 5; i++) this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			// 
			// labels
			// 
			this.lblFieldSeparate.AutoSize = true;
			this.lblFieldSeparate.Dock = DockStyle.Fill;
			this.lblFieldSeparate.Text = "Field Separate";
			this.lblFieldSeparate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblFieldOpen.AutoSize = true;
			this.lblFieldOpen.Dock = DockStyle.Fill;
			this.lblFieldOpen.Text = "Field Open";
			this.lblFieldOpen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblFieldClose.AutoSize = true;
			this.lblFieldClose.Dock = DockStyle.Fill;
			this.lblFieldClose.Text = "Field Close";
			this.lblFieldClose.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// combo boxes: the entries are the names DelimeterSet.DecodeChar reads
			// 
			this.cbFieldSeparate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbFieldSeparate.Items.AddRange(new object[] { "Tab", "Spc", ",", ";", ":", "|" });
			this.cbFieldSeparate.Name = "cbFieldSeparate";
			this.cbFieldSeparate.TextChanged += new EventHandler(this.Delimeter_Changed);
			this.cbFieldOpen.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbFieldOpen.Items.AddRange(new object[] { "\"", "'", "(", "[", "{" });
			this.cbFieldOpen.Name = "cbFieldOpen";
			this.cbFieldOpen.TextChanged += new EventHandler(this.Delimeter_Changed);
			this.cbFieldClose.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbFieldClose.Items.AddRange(new object[] { "\"", "'", ")", "]", "}" });
			this.cbFieldClose.Name = "cbFieldClose";
			this.cbFieldClose.TextChanged += new EventHandler(this.Delimeter_Changed);
			// 
			// check boxes
			// 
			this.cbHasHeader.AutoSize = true;
			this.cbHasHeader.Name = "cbHasHeader";
			this.cbHasHeader.Text = "First row is a header row";
			this.cbHasHeader.CheckedChanged += new EventHandler(this.Delimeter_Changed);
			this.cbAlwaysSurround.AutoSize = true;
			this.cbAlwaysSurround.Name = "cbAlwaysSurround";
			this.cbAlwaysSurround.Text = "Always use field open/close";
			this.cbAlwaysSurround.CheckedChanged += new EventHandler(this.Delimeter_Changed);
			// 
			// TextDelimeterControl
			// 
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "TextDelimeterControl";
			this.Size = new System.Drawing.Size(219, 110);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
