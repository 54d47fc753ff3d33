using System;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces
{
	/// <summary>
	/// Interface for the Preview Handler hosting system to allow both MFC and .NET hosts.
	/// </summary>
	public interface IPreviewHandlerHost : IDisposable
	{
		/// <summary>
		/// Opens a link to a preview.
		/// </summary>
		/// <param name="filename">The link to the initialization file.</param>
		/// <returns>True if the link opened, and false otherwise.</returns>
		bool OpenLink(string filename);

		/// <summary>
		/// Opens a document in a preview.
		/// </summary>
		/// <param name="strContent">The string content of the document.</param>
		/// <returns>True if the document is opened.</returns>
		bool ShowContent(string strContent);

		/// <summary>
		/// Closes the preview being shown.
		/// </summary>
		void ClosePreview();
	}
}
