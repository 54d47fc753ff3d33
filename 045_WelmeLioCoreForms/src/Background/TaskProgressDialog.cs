using System;
using System.Windows.Forms;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Forms.Windows;
using WelmeLio.Core.Forms.Extensions;
using WelmeLio.Core.Architecture.Threading.Background;

namespace WelmeLio.Core.Forms.Background
{
	/// <summary>
	/// Simple modal form that can display the progress of an IBackgroundJob
	/// </summary>
	public class TaskProgressDialog : Form
	{
		/// <summary>
		/// Must be set before the dialog is shown. Load and every timer tick read it.
		/// </summary>
		private IMonitored _monitoredTask;
		private bool _bHoldAfterComplete;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Timer timUpdate;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;



		public TaskProgressDialog()
		{
			InitializeComponent();

			//Force everything to be on one line
			btnCancel.Location = new System.Drawing.Point(257, 79);

			TabOrderManager tbr = new TabOrderManager(this);
			tbr.AddControlAction(ControlExtensions.EnableDoubleBuffering);
			tbr.AddControlAction(ControlExtensions.ReplaceDefaultFont);
			tbr.SetTabOrder(TabOrderManager.TabScheme.AcrossFirst);
		}

		#region Properties

		/// <summary>
		/// Gets or sets the background job that this form should display the progress for.
		/// </summary>
		public IMonitored MonitoredTask
		{
			get
			{
				return _monitoredTask;
			}
			set
			{
				_monitoredTask	= value;
			}
		}

		/// <summary>
		/// Gets or sets if the progress view should hold for the user to view.
		/// </summary>
		public bool HoldAfterComplete
		{
			get
			{
				return _bHoldAfterComplete;
			}
			set
			{
				_bHoldAfterComplete	= value;
			}
		}

		#endregion Properties

		#region Event Handlers

		/// <summary>
		/// Let the background task do its thang and show the progress form
		/// </summary>
		/// <param name="frmOwner"></param>
		/// <param name="strTitle">Title for the dialog</param>
		/// <param name="jobWatch">Job to display</param>
		/// <param name="bHoldAfterComplete">If the dialog comes up to show progress, don't auto close - Allow the user to close by using button or 'x'.</param>
		/// <returns></returns>
		public static void ShowDialog(Form frmOwner, string strTitle, IMonitored jobWatch, bool bHoldAfterComplete)
		{
			using(TaskProgressDialog dlgProgress = new TaskProgressDialog())
			{
				dlgProgress.Owner	= frmOwner;

				// An empty title keeps the default "Task Progress". A non-empty task Name replaces
				// either title in Load.
				dlgProgress.Text = (string.IsNullOrEmpty(strTitle)) ? dlgProgress.Text : strTitle;
				dlgProgress.MonitoredTask = jobWatch;
				dlgProgress.HoldAfterComplete = bHoldAfterComplete;
				// Blocks until the form closes. The using block then disposes the form together
				// with its timer.
				dlgProgress.ShowDialog();
			}
		}

		private void TaskProgressDialogForm_Load(object sender, System.EventArgs e)
		{
			//Get latest info
			SyncMonitoredState();

			if(_monitoredTask == null)
			{
				return;
			}

			if(!string.IsNullOrEmpty(_monitoredTask.Name))
			{
				this.Text = _monitoredTask.Name;
			}

			//Start sampling looking at the last known state
			timUpdate.Enabled = true;
		}

		/// <summary>
		/// The timer fires every 75 ms until the task completes or a held dialog stops it.
		/// </summary>
		private void timUpdate_Tick(object sender, System.EventArgs e)
		{
			//Get latest info
			SyncMonitoredState();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Once a held dialog shows "Close", the click just closes it. Before that, the click
			// asks the task to abandon, and the button's Cancel DialogResult also ends the modal
			// loop.
			if(_monitoredTask.Completed())
			{
				this.Close();
				return;
			}

			_monitoredTask.Abandon();
		}

		#endregion Event Handlers

		/// <summary>
		/// Helper function for setting up the dialog based on the task state.
		/// </summary>
		private void SyncMonitoredState()
		{
			// With no task there is nothing to show, so the dialog closes at once.
			if(_monitoredTask == null)
			{
				this.Close();
				return;
			}

			if(_monitoredTask.Completed())
			{
				// Only a successful task is held open. A failed task closes the dialog even when
				// holding was asked for, so the caller can raise the error.
				if(_bHoldAfterComplete && _monitoredTask.Sucessful())
				{
					//Don't update the dialog
					timUpdate.Enabled = false;
					btnCancel.Text = "Close";
				}
				else
				{
					//or error. either way.
					this.Close();
					return;
				}
			}

			//Determine if task is currently a progress or 'busy' job
			bool bProgressBarValueSet = false;

			//Make sure both the position and total size of the job is known.
			if((_monitoredTask.TaskPosition > 0) && (_monitoredTask.TaskSize > 0))
			{
				progressBar.Minimum	= 0;
				// Maximum is set before the value, so a position up to TaskSize fits in the range.
				progressBar.Maximum	= _monitoredTask.TaskSize;
				progressBar.SafeSetValue(_monitoredTask.TaskPosition);
				bProgressBarValueSet = true;
			}

			//***Perform the actual Marquee transition by setting the style
			if(bProgressBarValueSet)
			{
				//Explicitly show a determined background ExpertView
				progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			}
			else
			{
				//Show a marquee ExpertView in place of the sliding bar
				progressBar.Style = ProgressBarStyle.Marquee;
			}
			lblStatus.Text = _monitoredTask.GetStatusMessage();
		}

		#region Dispose implementation

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion Dispose implementation

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components				= new System.ComponentModel.Container();
			lblStatus				= new System.Windows.Forms.Label();
			progressBar				= new System.Windows.Forms.ProgressBar();
			timUpdate				= new System.Windows.Forms.Timer(components);
			btnCancel				= new System.Windows.Forms.Button();
			tableLayoutPanel		= new System.Windows.Forms.TableLayoutPanel();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// lblStatus
			// 
			tableLayoutPanel.SetColumnSpan(lblStatus, 2);
			lblStatus.Dock			= System.Windows.Forms.DockStyle.Fill;
			lblStatus.Font			= new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			lblStatus.Location		= new System.Drawing.Point(8, 5);
			lblStatus.Name			= "lblStatus";
			lblStatus.Size			= new System.Drawing.Size(328, 75);
			lblStatus.TabIndex		= 0;
			lblStatus.Text			= "Status";
			lblStatus.TextAlign		= System.Drawing.ContentAlignment.TopCenter;
			// 
			// progressBar
			// 
			progressBar.Dock		= System.Windows.Forms.DockStyle.Fill;
			progressBar.Location	= new System.Drawing.Point(8, 83);
			progressBar.Name		= "progressBar";
			progressBar.Size		= new System.Drawing.Size(247, 30);
			progressBar.TabIndex	= 1;
			// 
			// timUpdate
			// 
			timUpdate.Interval		= 75;
			timUpdate.Tick			+= new System.EventHandler(timUpdate_Tick);
			// 
			// btnCancel
			// 
			btnCancel.Anchor		= (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			btnCancel.DialogResult	= System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Location		= new System.Drawing.Point(261, 83);
			btnCancel.Name			= "btnCancel";
			btnCancel.Size			= new System.Drawing.Size(75, 30);
			btnCancel.TabIndex		= 2;
			btnCancel.Text			= "Cancel";
			btnCancel.UseVisualStyleBackColor	= true;
			btnCancel.Click			+= new System.EventHandler(btnCancel_Click);
			// 
			// tableLayoutPanel
			// 
			tableLayoutPanel.ColumnCount				= 2;
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel.Controls.Add(btnCancel, 1, 1);
			tableLayoutPanel.Controls.Add(lblStatus, 0, 0);
			tableLayoutPanel.Controls.Add(progressBar, 0, 1);
			tableLayoutPanel.Dock						= System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel.Location					= new System.Drawing.Point(0, 0);
			tableLayoutPanel.Name						= "tableLayoutPanel";
			tableLayoutPanel.Padding					= new System.Windows.Forms.Padding(5);
			tableLayoutPanel.RowCount					= 2;
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel.Size						= new System.Drawing.Size(344, 121);
			tableLayoutPanel.TabIndex					= 3;
			// 
			// TaskProgressDialog
			// 
			AutoScaleDimensions			= new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode				= System.Windows.Forms.AutoScaleMode.Font;
			CancelButton				= btnCancel;
			ClientSize					= new System.Drawing.Size(344, 121);
			ControlBox					= false;
			Controls.Add(tableLayoutPanel);
			MaximizeBox					= false;
			MaximumSize					= new System.Drawing.Size(600, 160);
			MinimizeBox					= false;
			MinimumSize					= new System.Drawing.Size(200, 160);
			Name						= "TaskProgressDialog";
			ShowInTaskbar				= false;
			SizeGripStyle				= System.Windows.Forms.SizeGripStyle.Show;
			StartPosition				= System.Windows.Forms.FormStartPosition.CenterParent;
			Text						= "Task Progress";
			base.Load					+= new System.EventHandler(TaskProgressDialogForm_Load);
			tableLayoutPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
		#endregion
	}
}
