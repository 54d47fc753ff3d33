using System.Collections.Generic;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces
{
	/// <summary>
	/// Performs all set up and tear down of a Preview Handler
	/// </summary>
	public interface IPreviewHelper
	{
		/// <summary>
		/// Gets or sets the name of the Preview Handler to look under
		/// the CLSID for
		/// </summary>
		string ProcessName
		{
			get;
			// Set ProcessName and Extensions before calling Startup, which expects the helper to
			// be set up already.
			set;
		}

		/// <summary>
		/// Gets or sets the extensions this Preview Handler handles
		/// </summary>
		List<string> Extensions
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets whether the Preview Hanlder should trigger a preview on resizing
		/// the control it's rendering to.
		/// </summary>
		bool DoPreviewOnResize
		{
			get;
			set;
		}

		/// <summary>
		/// Used to start the Preview Hanlder after it is properly setup
		/// </summary>
		void Startup();

		/// <summary>
		/// Performs a Cleanup on the Preview Hanlder and stops the process.
		/// </summary>
		void Cleanup();
	}
}
