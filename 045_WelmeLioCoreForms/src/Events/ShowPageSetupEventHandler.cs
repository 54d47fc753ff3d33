using System;

namespace WelmeLio.Core.Forms.Events
{
	/// <summary>
	/// Event for processing a request for the application to show a page setup dialog.
	/// </summary>
	/// <param name="sender">Object sending the request</param>
	/// <param name="e">Arguments associated with this request to show the page setup dialog.</param>
	public delegate void ShowPageSetupEventHandler(object sender, ShowPageSetupEventArgs e);
}
