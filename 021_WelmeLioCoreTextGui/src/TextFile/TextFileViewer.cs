using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using WelmeLio.Core.Text.TextFile;

using System.IO;

namespace WelmeLio.Core.Text.Gui.TextFile
{
	/// <summary>
	/// This is a text viewer for an ascii text file.
	/// </summary>
	public class TextFileViewer : TextViewer
	{
		IContainer components;

		public TextFileViewer()
		{
			InitializeComponent();

			// The Source getter casts base.Source to TextFileMonitor, so the base source must be a
			// TextFileMonitor before FileName or Source is used.
			base.Source = new TextFileMonitor();
		}

		[Category("Source"), DescriptionAttribute("The name of the file to display."), Editor(typeof(FileNameValueEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string FileName
		{
			get
			{
				return Source.FileName;
			}
			set
			{
				Source.FileName = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Hides the base Source with a typed, read-only view; the cast fails if base.Source holds
		/// any other type.
		/// </summary>
		public new TextFileMonitor Source
		{
			get
			{
				return (TextFileMonitor)base.Source;
			}
		}

		/// <summary>
		/// Sets the drop effect only; the file name is assigned in OnDragDrop. Text is accepted
		/// only when it names a file that exists, while a FileDrop is accepted for exactly one file
		/// of any kind.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// Only the path names are validated before a drop is allowed,
			// not the contents of the files.
			DragDropEffects dsc = DragDropEffects.None;

			// See if the contents we have dragged in are text strings. if so, 
			// see if it is a fully qualified file path that exists.
			if ((drgevent.Data.GetDataPresent(DataFormats.Text) &&
				File.Exists((string)drgevent.Data.GetData(DataFormats.Text))))
			{
				dsc = DragDropEffects.Copy;
			}

			// Check to see if the dropped item is a file and only 1 file.
			if ((drgevent.Data.GetDataPresent(DataFormats.FileDrop)) &&
				((string[])drgevent.Data.GetData(DataFormats.FileDrop)).Length == 1)
			{
				dsc = DragDropEffects.Copy;
			}

			// let them drop it if it is OK for the drag operator to drop a copy in here.
			drgevent.Effect=dsc;
		}

		/// <summary>
		/// Text and FileDrop are handled in turn, so when the data carries both formats the
		/// FileDrop path is assigned last and wins. Unlike OnDragEnter, the dropped text is not
		/// checked for an existing file here.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			// Use the dropped text as the file name.
			if (drgevent.Data.GetDataPresent(DataFormats.Text))
			{
				FileName = (string)drgevent.Data.GetData(DataFormats.Text);
			}

			// Use the first of the files dropped, e.g. from Windows Explorer.
			if (drgevent.Data.GetDataPresent (DataFormats.FileDrop))
			{
				string[] s = (string[])drgevent.Data.GetData(DataFormats.FileDrop);
				FileName=s[0];
			}
		}

		/// <summary>
		/// This is a type editor for giving a convienent way for a user
		/// to supply a value to a string property that is interpreted to be
		/// a file name, and to make sure it is a valid name that exists.
		/// </summary>
		public class FileNameValueEditor : UITypeEditor
		{
			IWindowsFormsEditorService wfeSvc;

			/// <summary>
			/// Override to let this type editor opena dialog that lets the user pick a file 
			/// and return only sucessful strings that correspond to an existing file.
			/// </summary>
			/// <param name="context">Context from where this edit was fired.</param>
			/// <param name="provider">A service provider to get at IWindowsFormsEditorService.</param>
			/// <param name="value">The value to edit, a string, has to start out not null.</param>
			/// <returns>A string equal to the value supplied, or the value the user selected if sucessful</returns>
			public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value )
			{
				if (context != null && context.Instance != null && provider != null)
				{
					// Get the editor service.
					wfeSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
					// Without the editor service no dialog is shown and the value comes back
					// unchanged.
					if (wfeSvc != null)
					{
						// Create a file dialog to pick the file.
						OpenFileDialog myControl = new OpenFileDialog();

						// make sure we are editing a sting value.
						if (value is string)
						{
							// Setup the file dialog to edit the value property.
							myControl.Filter = "Log files (*.log)|*.log|Text files (*.txt)|*.txt|All files (*.*)|*.*";
							// Seeds the dialog with the current name; a non-string value skips the
							// dialog and is returned as it came in.
							myControl.FileName = (string)value;

							// The user picked a valid file.
							if (myControl.ShowDialog() == DialogResult.OK)
							{
								// Update the value.
								value = myControl.FileName;
							}
						}
					}
				}

				// Returns the original value when the dialog is cancelled or cannot be shown.
				return value;
			}

			/// <summary>
			/// Make sure the proper gui is opened to edit the value.
			/// </summary>
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				// Modal is offered only when a component instance is being edited; otherwise the
				// base style applies.
				if (context != null && context.Instance != null)
				{
					// Use a modal dialog to pick the file.
					return UITypeEditorEditStyle.Modal;
				}
				return base.GetEditStyle(context);
			}
		}
	}
}
