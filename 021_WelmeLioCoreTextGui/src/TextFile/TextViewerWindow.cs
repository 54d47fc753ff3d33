/*
 * Shows an ITextSource in a resizable tool window through a TextViewer. A Tracking checkbox
 * switches the viewer's Tracking, Copy copies its selection, and Close shuts the window.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WelmeLio.Core.Text.TextFile;

namespace WelmeLio.Core.Text.Gui.TextFile
{
	public class TextViewerWindow : System.Windows.Forms.Form
	{                              
		private TextViewer		tvLog;
		private System.Windows.Forms.Button	btnClose;
		private System.Windows.Forms.CheckBox	cbTracking;
		private System.Windows.Forms.Button	btnCopy;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TextViewerWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			//tvLog
			this.tvLog = new TextViewer();
			this.tvLog.Size = new Size(288, 228);
			this.tvLog.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.tvLog.BackColor = SystemColors.Window;
			this.tvLog.BorderStyle = BorderStyle.FixedSingle;
			this.tvLog.Columns = 1;
			this.tvLog.Location = new System.Drawing.Point(4, 4);
			this.tvLog.Name = "tvLog";
			this.tvLog.TabIndex = 0;
			this.tvLog.TabSpacing = 40;
			this.tvLog.Source = null;
			this.tvLog.Tracking = true;
			this.tvLog.SelectedIndexChanged +=new EventHandler(tvLog_SelectedIndexChanged);

			//btnClose
			this.btnClose = new Button();
			this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(216, 240);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			
			//cbTracking 
			this.cbTracking = new CheckBox();
			this.cbTracking.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cbTracking.Checked = true;
			this.cbTracking.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbTracking.Location = new System.Drawing.Point(8, 240);
			this.cbTracking.Name = "cbTracking";
			this.cbTracking.Size = new System.Drawing.Size(72, 24);
			this.cbTracking.TabIndex = 2;
			this.cbTracking.Text = "Tracking";
			this.cbTracking.CheckedChanged += new System.EventHandler(this.cbTracking_CheckedChanged);
			
			// btnCopy
			this.btnCopy = new Button();
			this.btnCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCopy.Enabled = false;
			this.btnCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCopy.Location = new System.Drawing.Point(128, 240);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(75, 23);
			this.btnCopy.TabIndex = 3;
			this.btnCopy.Text = "Copy";
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			
			//TextViewerWindow
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 266);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.btnCopy, this.cbTracking, this.tvLog, this.btnClose});
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "TextViewerWindow";
			this.Text = "Log Viewer";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Passes straight through to the viewer, and the window keeps no copy of its own.
		/// </summary>
		public ITextSource Source
		{
			get{ return tvLog.Source; }
			set{ tvLog.Source = value; }
		}

		private void cbTracking_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox starts checked to match the viewer's initial Tracking of true, so the
			// two agree before any click.
			tvLog.Tracking = cbTracking.Checked;
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void tvLog_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Copy starts disabled and is only re-evaluated here, so it follows SelectedCount
			// after each selection change.
			btnCopy.Enabled = tvLog.SelectedCount > 0;
		}

		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			tvLog.CopySelection();
		}

	}
}
