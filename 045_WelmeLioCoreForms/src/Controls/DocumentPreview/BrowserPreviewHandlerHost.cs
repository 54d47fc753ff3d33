/*
 * Shows a preview in a WebBrowser control, either by navigating to a path or URL or by loading an
 * HTML string directly. Each call records or clears the current location.
 */
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview
{
	public class BrowserPreviewHandlerHost : WebBrowser, IPreviewHandlerHost
	{
		private string _strCurrentLocation = "";

		public BrowserPreviewHandlerHost()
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
			// webbrowser
			//
			this.Name = "webbrowser";
			this.ScriptErrorsSuppressed = true;
			this.ScrollBarsEnabled = true;
			this.ResumeLayout(false);
		}

		// Methods

		public bool OpenLink(string fileName)
		{
			_strCurrentLocation = fileName;
			// Passing false keeps navigation in this control instead of opening a new window.
			Navigate(_strCurrentLocation, false);
			return true;
		}

		public bool ShowContent(string strContent)
		{
			_strCurrentLocation = string.Empty;
			DocumentText = strContent;
			return true;
		}

		public void ClosePreview()
		{
			_strCurrentLocation = string.Empty;
			DocumentText = string.Empty;
		}
	}
}
