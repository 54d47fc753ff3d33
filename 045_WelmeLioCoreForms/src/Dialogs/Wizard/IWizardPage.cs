using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Dialogs.Wizard
{
	/// <summary>
	/// Represents an actual page in the wizard
	/// </summary>
	public interface IWizardPage
	{
		#region Navigation

		/// <summary>
		/// provides a unique identifier for this page.
		/// </summary>
		int PageID
		{
			// Must be unique among the pages of one wizard. Navigation itself works by Type
			// through GetPreviousPage and GetNextPage, not by this ID.
			get;
		}

		/// <summary>
		/// Gets whether or not the page should remain in memory between each page navigation.
		/// </summary>
		bool Persist
		{
			// When false the page is not kept between navigations, so anything it holds can be
			// lost on navigating away.
			get;
		}
 
		/// <summary>
		/// gets the type of page that should be displayed prior to this page loading.
		/// </summary>
		/// <returns></returns>
		Type GetPreviousPage();
		 
		/// <summary>
		/// Determines whether the page can continue onto the next page.
		/// </summary>
		/// <returns></returns>
		bool CanProceed();
   
		/// <summary>
		/// Gets the next page to navigate to
		/// </summary>
		/// <returns></returns>
		Type GetNextPage();

		/// <summary>
		/// Gets the title of the current step.
		/// </summary>
		/// <returns></returns>
		string GetTitle();

		/// <summary>
		/// Makes a brief description of this page.
		/// </summary>
		/// <returns></returns>
		string MakeProse();
		#endregion Navigation

		#region Callbacks from wizard
		/// <summary>
		/// to allow the page to initialize itself
		/// </summary>
		/// <param name="wizardDialog"></param>
		void OnInitialise(WizardDialogBase wizardDialog);

		/// <summary>
		/// call this when the page is shown
		/// </summary>
		/// <param name="wizardDialog"></param>
		void OnShow(WizardDialogBase wizardDialog);

		/// <summary>
		/// call this when the page it hidden
		/// </summary>
		/// <param name="wizardDialog"></param>
		void OnHide(WizardDialogBase wizardDialog);

		/// <summary>
		/// on destroy callback
		/// </summary>
		/// <param name="wizardDialog"></param>
		void OnDestroy(WizardDialogBase wizardDialog);
		#endregion Callbacks from wizard
	}
}
