using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.Forms.Extensions;
using WelmeLio.Core.Forms.Windows;

namespace WelmeLio.Core.Forms.Dialogs
{
	/// <summary>
	/// Dialog used to perform a batch operation on a collection of child documents.  This isonly a dialog
	/// that displays.  The actual action must be handled by the calling dlg for each child item.
	/// </summary>
	public class MultiDocumentAction_Dialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Creates and initalizes a new instance of the <see cref="MultiDocumentAction_Dialog" /> class.
		/// </summary>
		public MultiDocumentAction_Dialog()
			: base()
		{
			// The controls must exist before the tab manager is given this form, so this runs
			// first.
			InitializeComponent();

			// Do all control initialization.
			TabOrderManager tabManager = new TabOrderManager(this);

			// Set Control Actions
			tabManager.AddControlAction(ControlExtensions.EnableDoubleBuffering);
			tabManager.AddControlAction(ControlExtensions.ReplaceDefaultFont);

			// Set tab order
			tabManager.SetTabOrder(TabOrderManager.TabScheme.AcrossFirst);
		}

		#region public properties

		/// <summary>
		/// Sets the message dispayed on the top of the <see cref="MultiDocumentAction_Dialog" />.
		/// 
		/// This should tell the viewer what to expect.  One option is to include the {ACTION}
		/// flag to have the action replaced with the <see cref="ActionVerb" />.
		/// </summary>
		public string Message
		{
			get { return this.lblMessage.Text; }
			set { this.lblMessage.Text = value; }
		}

		/// <summary>
		/// The setter updates the labels only on a change. Because the field starts empty, setting
		/// an empty verb leaves the "#Act#" placeholder texts in place.
		/// </summary>
		private string m_strActionVerb = string.Empty;
		/// <summary>
		/// The typical verb applied to the <see cref="Message" />
		/// Gets or Sets the typical verb to be applied to the <see cref="Message" />
		/// </summary>
		public string ActionVerb
		{
			get { return m_strActionVerb; }
			set
			{
				if (!object.Equals(m_strActionVerb, value))
				{
					m_strActionVerb = value;
					UpdateLabels();
				}
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Specifies which property paths from the collection objects to be displayed.
		/// </summary>
		/// <param name="strName">The name of the column.</param>
		/// <param name="strMeathodPath">The path to the property that supplies the name data of each column row entry.</param>
		public void AddColumn(string strName, string strMeathodPath)
		{
			Column_Add(strName, strMeathodPath);
		}

		/// <summary>
		/// Clear the document collection.
		/// </summary>
		public void ClearDocument()
		{
			lvDocuments.Items.Clear();
		}

		/// <summary>
		/// Add a document that the acction will be performed on.
		/// </summary>
		/// <param name="strDocuments"></param>
		public void AddDocument(object strDocuments)
		{
			Row_Add(strDocuments);
		}

		/// <summary>
		/// Specify a collection of objects to display and request the action against.
		/// </summary>
		/// <param name="astrDocuments"></param>
		public void AddDocuments(object[] astrDocuments)
		{
			for (int intIndex = 0; intIndex < astrDocuments.Length; intIndex++)
			{
				Row_Add(astrDocuments[intIndex]);
			}
		}

		/// <summary>
		/// Get the Objects that the return button indicated.
		/// </summary>
		/// <returns>An array of selected document.  This will never be null, but might be zero length.</returns>
		public object[] GetActionDocuments()
		{
			// Returns the Tag objects of the checked rows in list order. Sorting is Ascending, so
			// that is the order of the first column's text.
			object[] astrReturn = new object[lvDocuments.CheckedItems.Count];

			for (int intIndex = 0; intIndex < lvDocuments.CheckedItems.Count; intIndex++)
			{
				astrReturn[intIndex] = lvDocuments.CheckedItems[intIndex].Tag;
			}

			return astrReturn;
		}

		#endregion

		#region GUI handling

		/// <summary>
		/// Sizing runs at load so it uses the Message set before ShowDialog. Columns are fitted
		/// after the rows have been added.
		/// </summary>
		private void MultiDocumentAction_Dialog_Load(object sender, EventArgs e)
		{
			UpdateSizes();
			UpdateGUI();
			lvDocuments.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
		}

		private void MultiDocumentAction_Dialog_Resize(object sender, EventArgs e)
		{
			UpdateSizes();
		}

		#endregion

		#region control event handlers

		private void lvDocuments_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			UpdateGUI();
		}

		/// <summary>
		/// btnActAll and btnActSelected both carry DialogResult.Yes, so either one returns Yes.
		/// btnActNone returns No and btnCancel returns Cancel.
		/// </summary>
		private void btnActAll_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem lvItem in lvDocuments.Items)
			{
				lvItem.Checked = true;
			}
			Close();
		}

		private void btnActSelected_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnActNone_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		#endregion

		#region GUI updating functions

		/// <summary>
		/// Update the enable/disable status of the buttons based on what happend.
		/// </summary>
		private void UpdateGUI()
		{
			int intTotalItems = lvDocuments.Items.Count;
			int intChecked = lvDocuments.CheckedItems.Count;

			// btnActAll is also the AcceptButton, and it is disabled while the list is empty.
			btnActAll.Enabled = intTotalItems > 0;
			btnActSelected.Enabled = intChecked > 0;
		}

		/// <summary>
		/// Update the GUI size componets based on the size of the dialog.
		/// </summary>
		private void UpdateSizes()
		{
			// Update the size of the message label.
			Graphics gGraphics = lblMessage.CreateGraphics();
			SizeF sizePositionSize = gGraphics.MeasureString(lblMessage.Text, lblMessage.Font, lblMessage.Width);
			gGraphics.Dispose();

			// The label gets 20% more height than its wrapped text. The list fills the space down
			// to the buttons with 4-pixel gaps. Label bottom 58 and button top 181 give a list top
			// of 62 and a height of 115.
			lblMessage.Height= (int)(sizePositionSize.Height * 1.2);

			lvDocuments.Top = lblMessage.Bottom + 4;
			lvDocuments.Height = btnActAll.Top - lblMessage.Bottom - 8;
		}

		/// <summary>
		/// Update the lable of custom strings.
		/// </summary>
		private void UpdateLabels()
		{
			// Example: verb "Delete" gives "Delete Multiple Documents", "Delete All", "Delete
			// Selected" and "Delete None".
			this.Text = m_strActionVerb + " Multiple Documents";
			btnActAll.Text = m_strActionVerb + " All";
			btnActSelected.Text = m_strActionVerb + " Selected";
			btnActNone.Text = m_strActionVerb + " None";
		}

		#endregion

		#region internals member manipulators

		/// <summary>
		/// Add a column to the dialog to display member path data on each 'son' object.
		/// </summary>
		/// <param name="strName">Name of the column.</param>
		/// <param name="strMeathodPath">Path to the meathod on each 'son' to display.</param>
		/// <returns>Column header reference.</returns>
		public ColumnHeader Column_Add(string strName, string strMeathodPath)
		{
			// Columns are found by name, so adding an existing name only replaces its path. Rows
			// read the columns when they are added, so add columns first.
			ColumnHeader chReturn = lvDocuments.Columns[strName];

			if (chReturn == null)
			{
				chReturn = new ColumnHeader();
				chReturn.Text = strName;
				chReturn.Name = strName;
				lvDocuments.Columns.Add(chReturn);
			}

			if (chReturn != null)
			{
				chReturn.Tag = strMeathodPath;
			}

			return chReturn;
		}

		/// <summary>
		/// Add a 'son' object to the dialog.
		/// </summary>
		/// <param name="objValue"></param>
		public void Row_Add(object objValue)
		{
			ListViewItem lvItem = new ListViewItem();

			// Add columns to this object
			for (int intIndex = 0; intIndex < lvDocuments.Columns.Count; intIndex++)
			{
				ColumnHeader chColumn = lvDocuments.Columns[intIndex];
				// Each column's Tag must hold a path whose final value is non-null, since ToString
				// is called on it.
				string strData = PropertyPathToValue(objValue, (string)chColumn.Tag).ToString();

				if (intIndex == 0)
				{
					lvItem.Text = strData;
				}
				else
				{
					lvItem.SubItems.Add(strData);
				}
			}

			// Every document starts checked, so Selected matches All until the user unchecks rows.
			lvItem.Checked = true;
			lvItem.Tag = objValue;
			lvDocuments.Items.Add(lvItem);
		}

		#endregion

		#region Object path resolvers

		/// <summary>
		/// Convert an object path representation into an actual value.
		/// </summary>
		/// <param name="objSource">Object where the path starts.</param>
		/// <param name="strPath">The string path to take from base object to last value.</param>
		/// <returns>The final property value of the 'strPath'.</returns>
		public object PropertyPathToValue(object objSource, string strPath)
		{
			// The path is dot-separated, and each segment is a public instance property of the
			// current value's runtime type, as in "Owner.Name". A missing property or a null step
			// throws to the caller.
			object objReturn = objSource;
			try
			{
				string[] astrPath = strPath.Split('.');
				for (int intIndex = 0; intIndex < astrPath.Length; intIndex++)
				{
					objReturn = objReturn.GetType().GetProperty(astrPath[intIndex]).GetValue(objReturn, null);
				}
			}
			catch 
			{
				objReturn = null;
				throw;
			}
			return objReturn;
		}

		#endregion

		#region form auto code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnActAll = new System.Windows.Forms.Button();
			this.btnActSelected = new System.Windows.Forms.Button();
			this.btnActNone = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.lvDocuments = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(323, 181);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(97, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnActAll
			// 
			this.btnActAll.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnActAll.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnActAll.Location = new System.Drawing.Point(14, 181);
			this.btnActAll.Name = "btnActAll";
			this.btnActAll.Size = new System.Drawing.Size(97, 23);
			this.btnActAll.TabIndex = 2;
			this.btnActAll.Text = "#Act# All";
			this.btnActAll.UseVisualStyleBackColor = true;
			this.btnActAll.Click += new System.EventHandler(this.btnActAll_Click);
			// 
			// btnActSelected
			// 
			this.btnActSelected.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnActSelected.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnActSelected.Location = new System.Drawing.Point(117, 181);
			this.btnActSelected.Name = "btnActSelected";
			this.btnActSelected.Size = new System.Drawing.Size(97, 23);
			this.btnActSelected.TabIndex = 3;
			this.btnActSelected.Text = "#Act# Selected";
			this.btnActSelected.UseVisualStyleBackColor = true;
			this.btnActSelected.Click += new System.EventHandler(this.btnActSelected_Click);
			// 
			// btnActNone
			// 
			this.btnActNone.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnActNone.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnActNone.Location = new System.Drawing.Point(220, 181);
			this.btnActNone.Name = "btnActNone";
			this.btnActNone.Size = new System.Drawing.Size(97, 23);
			this.btnActNone.TabIndex = 4;
			this.btnActNone.Text = "#Act# None";
			this.btnActNone.UseVisualStyleBackColor = true;
			this.btnActNone.Click += new System.EventHandler(this.btnActNone_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			this.lblMessage.Location = new System.Drawing.Point(12, 13);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(408, 45);
			this.lblMessage.TabIndex = 5;
			this.lblMessage.Text = "-";
			// 
			// lvDocuments
			// 
			this.lvDocuments.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			this.lvDocuments.CheckBoxes = true;
			this.lvDocuments.FullRowSelect = true;
			this.lvDocuments.Location = new System.Drawing.Point(14, 61);
			this.lvDocuments.Name = "lvDocuments";
			this.lvDocuments.Size = new System.Drawing.Size(406, 114);
			this.lvDocuments.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvDocuments.TabIndex = 6;
			this.lvDocuments.UseCompatibleStateImageBehavior = false;
			this.lvDocuments.View = System.Windows.Forms.View.Details;
			this.lvDocuments.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvDocuments_ItemChecked);
			// 
			// MultiDocumentAction_Dialog
			// 
			this.AcceptButton = this.btnActAll;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(432, 216);
			this.Controls.Add(this.lvDocuments);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnActNone);
			this.Controls.Add(this.btnActSelected);
			this.Controls.Add(this.btnActAll);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(440, 250);
			this.Name = "MultiDocumentAction_Dialog";
			this.ShowIcon = false;
			this.Text = "#Act# Multiple Documents";
			this.Resize += new System.EventHandler(this.MultiDocumentAction_Dialog_Resize);
			this.Load += new System.EventHandler(this.MultiDocumentAction_Dialog_Load);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnActAll;
		private System.Windows.Forms.Button btnActSelected;
		private System.Windows.Forms.Button btnActNone;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.ListView lvDocuments;

		#endregion
	}
}
