/*
 * View model behind the application error dialog. It holds the exception being reported, lazily
 * wraps it in an ErrorReport, and produces the report text only when the user navigates to the
 * detail page. Navigation commands switch PageIndex between the summary (0) and detail (1) pages,
 * open the user data folder, or open links resolved from link codes through the inherited license
 * helpers. CompleteOperation("Send") posts the report with the user's email and comments through
 * the located online service, then thanks the user through the mediator, even when posting failed
 * and was only logged.
 */
using System;
using System.Windows;
using WelmeLio.Core.MVVM.Helper;

using WelmeLio.ApplicationCore.WPF.ViewModel;

using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;

namespace WelmeLio.ApplicationCore.WPF.Areas.ApplicationError
{
    public class DialogApplicationErrorViewModel : BaseWindowViewModel
	{
		#region Fields

        #region Error

        private Exception _expError;
        private ErrorReport _errorReport;

        /// <summary>
        /// Null until CheckErrorReport fills it. A null value is how the code knows the report text
        /// still has to be produced.
        /// </summary>
        private String _strErrorReportHTML;

        #endregion

        private String _strEmailAddress;
        private String _strComments;

		private int _intPageIndex;

		private RelayCommand _rcNavigateInternal;
		private RelayCommand _rcNavigateExternal;
		#endregion
		#region Constructors and Destructors

		public DialogApplicationErrorViewModel(): base()
		{
		}

		#endregion

		#region Public Members

        #region Error

        public Exception Error
        {
            get { return _expError; }
            set
            {
                // The cached report and text are discarded only when SetAndNotify reports a
                // change, so assigning the same exception again keeps the built report.
                if (this.SetAndNotify(ref _expError, value, "Error"))
                {
                    //Reset The error report
                    _errorReport = null;

                    _strErrorReportHTML = null;
                }
            }
        }
        public ErrorReport ErrorReport
        {
            // Builds the ErrorReport on first read and caches it. With no Error set, it returns
            // null instead of building one.
            get
            {
                //IF Existing, just return
                if (_expError != null)
                    if (_errorReport == null)
                        _errorReport = new ErrorReport(_expError);
                return _errorReport;
            }
        }

        #region Linked

        public String ErrorReportHTML
        {
        	// Exposes the cached text only. Reading it builds nothing, so it stays null until the
        	// detail page has been opened.
        	get { return _strErrorReportHTML; }
        }

        public String CompanyName
        {
            get { return AppEnvironment.CompanyName; }
        }
        public String ProductName
        {
            get { return AppEnvironment.ProductName; }
        }

        public String EmailAddress
        {
            get { return _strEmailAddress; }
            set { this.SetAndNotify(ref _strEmailAddress, value, "EmailAddress"); }
        }

        public String Comments
        {
            get { return _strComments; }
            set { this.SetAndNotify(ref _strComments, value, "Comments"); }
        }
        #endregion
        #endregion

		public int PageIndex
		{
			get { return _intPageIndex; }
			set { this.SetAndNotify(ref _intPageIndex, value, "PageIndex"); }
		}

        #region Data Actions

        /// <summary>
        /// Only "Send" does work and returns true. Every other parameter, including null, returns
        /// false with no side effects. The result is never null despite the nullable type.
        /// </summary>
        public Boolean? CompleteOperation(String parameter)
        {
            switch (parameter)
            {
                case "Send":
                    {
                        //IOC
                        IAppOnlineInteractiveService appService = WelmeLio.Core.Architecture.EntityRelationship.ApplicationInstance.Current.Services.Locate<IAppOnlineInteractiveService>();

                        //Manage Local
                        try
                        {
                            // Any exception from posting is logged and absorbed, so execution
                            // always continues to the thank-you message below.
                            appService.PostError(this.ErrorReport, _strEmailAddress, _strComments);
                        }
                        catch (Exception x)
                        {
                            //Private Log
                            WelmeLio.Core.Architecture.Logging.AppLog.Output.WriteError("Send Feedback Error", x);
                        }

                        MsgShowMessage message = new MsgShowMessage();
                        message.Name = AppEnvironment.ProductName + " Error";
                        message.Message = "Thank you for sending the error.";
                        // The thank-you is routed through the application mediator rather than
                        // shown directly, leaving display to the handler registered for
                        // MsgShowMessage.
                        ApplicationInstance.Current.Mediator.SendOne<MsgShowMessage>(this, message);

                        return true;
                    }
            }
            return false;
        }
        /// <summary>
        /// Gates the dialog's Close command. "Send" is allowed only when the inherited AppProduct
        /// is set and a primary license exists; any other parameter, including null, is always
        /// allowed.
        /// </summary>
        public Boolean CanCompleteOperation(String parameter)
        {
            switch (parameter)
            {
                case "Send":
                    {
                        if (AppProduct == null)
                            return false;
                        else
                            return AppLicenses.PrimaryLicense != null;
                    }
            }
            return true;
        }

		#endregion

		#region Data Area - Dashboard

		#region Command - Navigate Internal

		public RelayCommand CommandNavigateInternal
		{
			get { return _rcNavigateInternal ?? (_rcNavigateInternal = new RelayCommand(ActionNavigateInternal)); }
		}

		private void ActionNavigateInternal(object objParams)
		{
			// A non-string parameter becomes null and matches no case, so the command then does
			// nothing.
			String strParams = objParams as String;
			switch (strParams)
			{
				case "home":
					this.PageIndex = 0;
					break;

				case "detail":
					{
						//Build the output log
						CheckErrorReport();
						// The report text is built before switching, so the detail page shows
						// filled content when it appears.
						this.PageIndex = 1;
						break;
					}

				case "log":
					//Open Local
					IAppEnvironmentService appEnv = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
					// Sends the environment service's user data path to the handler registered for
					// MsgOpenFolder. PageIndex is left unchanged.
					ApplicationInstance.Current.Mediator.SendOne<MsgOpenFolder>(this, new MsgOpenFolder(appEnv.UserDataPath));
					break;
			}
		}

		#endregion
		#region Command - Navigate External
		public RelayCommand CommandNavigateExternal
		{
			get { return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal)); }
		}

		private void ActionNavigateExternal(object objParams)
		{
			String strParams = objParams as String;
            // A null or empty translation skips the send, so no link is opened.
            String linkUrl = AppLicenses.TranslateLinkCode(strParams);
            if(string.IsNullOrEmpty(linkUrl) == false)
            {
                WelmeLio.Core.Architecture.EntityRelationship.ApplicationInstance.Current.Mediator.SendOne<WelmeLio.Core.WPFGUI.Messages.MsgOpenLink>(this, new WelmeLio.Core.WPFGUI.Messages.MsgOpenLink(linkUrl));
            }
		}
		/// <summary>
		/// Uses the same license condition as "Send" in CanCompleteOperation, so external links
		/// stay disabled until a product and a primary license exist.
		/// </summary>
		private Boolean CanNavigateExternal(object obj)
		{
            if (AppProduct == null)
                return false;
            else
                return AppLicenses.PrimaryLicense != null;
		}
		#endregion

		#endregion

		#region Action

		/// <summary>
		/// The report text is read once per ErrorReport; later calls find it cached and neither
		/// rebuild it nor raise the notification again. ErrorReportHTML has no setter, so its
		/// change is announced by hand.
		/// </summary>
		private void CheckErrorReport()
		{
			ErrorReport errorReport = this.ErrorReport;
			if (errorReport != null)
			{
				//If Needs Build, build new
				if (_strErrorReportHTML == null)
				{
					_strErrorReportHTML = errorReport.Report;
					this.RaisePropertyChanged("ErrorReportHTML");
				}
			}
		}

		#endregion

		#endregion


	}
}
