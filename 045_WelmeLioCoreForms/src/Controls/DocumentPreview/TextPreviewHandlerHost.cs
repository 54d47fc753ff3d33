/*
 * Previews a text file as read-only, monospaced, scrollable text, or shows a given string instead.
 * OpenLink succeeds for any existing file, even when LoadText fails and the box is left empty.
 */
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;
using WelmeLio.Core.Text.TextFile;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview
{
	public class TextPreviewHandlerHost : TextBox, IPreviewHandlerHost
	{
		private string _strCurrentLocation = "";

		public TextPreviewHandlerHost()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// tbContent
			//
			this.BorderStyle = BorderStyle.None;
			this.Multiline = true;
			this.Name = "tbContent";
			this.TabStop = false;
			this.ReadOnly = true;
			this.BackColor = SystemColors.Window;
			this.ScrollBars = ScrollBars.Both;
			this.Font = new Font(FontFamily.GenericMonospace, this.Font.Size);
			this.ResumeLayout(false);
		}

		// Methods

		public bool OpenLink(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				return false;
			}
			if (File.Exists(filename))
			{
				_strCurrentLocation = filename;
				this.Text = LoadText(_strCurrentLocation);
				return true;
			}
			return false;
		}

		public bool ShowContent(string strContent)
		{
			_strCurrentLocation = string.Empty;
			this.Text = string.IsNullOrEmpty(strContent) ? string.Empty : strContent;
			return true;
		}

		public void ClosePreview()
		{
			_strCurrentLocation = string.Empty;
			this.Text = string.Empty;
		}

		private string LoadText(string strFileName)
		{
			string strContent = string.Empty;
			try
			{
				// Detects the file's encoding, passing UTF8 as the second argument, and opens the
				// reader with the encoding that CreateEncoding builds from the result.
				TextFileEncoding.EncodingSupported eEncoding = TextFileEncoding.DetectFileEncoding(strFileName, WelmeLio.Core.Text.TextFile.TextFileEncoding.EncodingSupported.UTF8);
				using (TextReader tr = new StreamReader(strFileName, WelmeLio.Core.Text.TextFile.TextFileEncoding.CreateEncoding(eEncoding, true)))
				{
					strContent = tr.ReadToEnd();
				}
			}
			catch (Exception) { }
			// Any exception while detecting or reading is swallowed, so a failure yields an empty
			// string and never partial text.
			return strContent;
		}
	}
}
