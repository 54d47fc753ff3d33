/*
 * View model that starts an online license check as soon as it is created and reports the outcome
 * on screen. ActionRetry starts the check through the located online service and keeps the
 * returned tracker in TrackerCheck; while it is held, progress shows, the close button reads
 * "Cancel" and Retry is disabled. The completion callback is re-posted onto the WPF dispatcher,
 * where the tracker is cleared and the response is checked. It needs a success status, a non-blank
 * certificate that parses into an ExecutionToken, and a token covering every full license. Success
 * starts a license sync and, unless ManualStart is set, sends MsgCloseView(true); any other
 * outcome leaves an explanatory Message.
 */
using System;
using System.Windows;
using System.Windows.Input;

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.ApplicationCore.WPF.Messages;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;

using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.Core.Architecture.Interface;

using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckLicense
{
    public class DialogCheckLicenseModel : BaseComponentViewModel
	{
		#region Fields

        private readonly IAppOnlineInteractiveService _appOnlineService;
        private readonly IAppLicenseService _licenseService;
        private string _strMessage = string.Empty;
        /// <summary>
        /// Non-null exactly while a check is running. CloseName, ShowProgress and CanRetry are all
        /// derived from it.
        /// </summary>
        private ITracker<LicenseCheckResponse> _trackerCheck;

		/// <summary>
		/// Set only once a response passes the status and non-blank certificate checks. A later
		/// check that fails before that point leaves the earlier token in place.
		/// </summary>
		private ExecutionToken _executionToken;

        /// <summary>
        /// Read only when a check completes, not when it starts, so it affects a check that is
        /// already running.
        /// </summary>
        private bool _manualStart = false;

		private int _intPageIndex;
        private RelayCommand _rcRetry;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the view dialog
		/// </summary>
		public DialogCheckLicenseModel()
		{
            // Both services are located once. The constructor starts the check before returning,
            // so Message and the tracker are already set when the view first binds.
            _appOnlineService = ApplicationInstance.Current.Services.Locate<IAppOnlineInteractiveService>();
            _licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();

            // Begin check
            ActionRetry(null);
		}

        /// <summary>
        /// Assigning null through the setter calls Cancel on any check still in progress.
        /// </summary>
        protected override void DisposeObject()
        {
            // Cancel everything
            this.TrackerCheck = null;

			base.DisposeObject();
        }

		#endregion
		#region Data Members

        public bool ManualStart
        {
            get { return _manualStart; }
            set { _manualStart = value; }
        }

        /// <summary>
        /// Gets the name of the cancel button
        /// </summary>
        public string CloseName
        {
            get
            {
                if (_trackerCheck == null)
                    return "Done";
                else
                    return "Cancel";
            }
        }

        /// <summary>
        /// Gets if the progress images are visible
        /// </summary>
        public bool ShowProgress
        {
            get { return (_trackerCheck != null); }
        }
        /// <summary>
        /// Gets the License check
        /// </summary>
		public ITracker<LicenseCheckResponse> TrackerCheck
		{
			get { return _trackerCheck; }
			// Any old tracker is cancelled before being replaced, including when the completion
			// handler clears the finished one. Both dependent properties are re-announced because
			// they are derived from this field.
			private set
			{
				// IF Changing
				if (object.Equals(_trackerCheck, value) == false)
				{
                    // IF Existing, stop and unsubscribe
                    if (_trackerCheck != null)
                    {
                        _trackerCheck.Cancel();
                        _trackerCheck = null;
                    }

					this._trackerCheck = value;

                    this.RaisePropertyChanged("ShowProgress");
                    this.RaisePropertyChanged("CloseName");
				}
			}
		}

        /// <summary>
        /// Gets or Change the valid execution token
        /// </summary>
		public ExecutionToken Token
		{
			get { return _executionToken; }
			set
			{
				// IF Changing
				if (object.Equals(_executionToken, value) == false)
				{
					// No change notification is raised here, so bindings to Token are not
					// refreshed when it is replaced.
					this._executionToken = value;
				}
			}
		}
        
        /// <summary>
        /// Gets or Change the current page index
        /// </summary>
		public int PageIndex
		{
			get { return _intPageIndex; }
			set { this.SetAndNotify(ref _intPageIndex, value, "PageIndex"); }
		}
        /// <summary>
        /// Gets or sets the screen message
        /// </summary>
        public string Message
        {
            get { return _strMessage; }
            set { this.SetAndNotify(ref _strMessage, value, "Message"); }
        }

        /// <summary>
        /// Gets the command to retry the checking
        /// </summary>
        public RelayCommand CommandRetry
        {
            get { return _rcRetry ?? (_rcRetry = new RelayCommand(ActionRetry, CanRetry)); }
        }

		#endregion

		#region Data Actions


        #region Command - Retry

        /// <summary>
        /// Example: if the service returns null because nothing needs checking, TrackerCheck stays
        /// null, the button reads "Done" and Retry stays enabled. Otherwise ShowProgress becomes
        /// true and Retry is disabled until the callback clears the tracker.
        /// </summary>
        private void ActionRetry(object objParams)
        {
            this.PageIndex = 0;
            this.TrackerCheck = _appOnlineService.StartLicenseCheck(ProcessOnlineVersion);
            if(TrackerCheck == null)
            {
                this.Message = "There are no licenses that need checking.";
                return;
            }
            
            this.Message = "Validating license for " + AppEnvironment.ProductName + "...";
        }
        private bool CanRetry(object obj)
        {
            return (_trackerCheck == null);
        }

        /// <summary>
        /// Re-posts the result with BeginInvoke onto the application dispatcher, so the property
        /// changes happen on the UI thread whichever thread the service calls back on.
        /// </summary>
        private void ProcessOnlineVersion(ITracker<LicenseCheckResponse> tracker)
        {
            // Sync on dispatcher thread
            Delegate_ProcessOnlineVersion dispatcherProcess = new Delegate_ProcessOnlineVersion(Sync_ProcessOnlineVersion);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(dispatcherProcess, tracker);
        }
        private delegate void Delegate_ProcessOnlineVersion(ITracker<LicenseCheckResponse> tracker);
        private void Sync_ProcessOnlineVersion(ITracker<LicenseCheckResponse> tracker)
        {
            bool success = false;
            // Local result text, kept apart from the Message property. It is copied to the
            // property unless the window is closed automatically.
            string Message = null;

            // Clearing the tracker first re-enables Retry and switches the button to "Done",
            // whatever the outcome below.
            this.TrackerCheck = null;


            try
            {
                LicenseCheckResponse value = tracker.Result;
                // A null response fails this comparison and reaches the remote-call-failed
                // message. Only an exact match of the status string continues.
                if (value?.StatusCode == "SUCESS")
                {
                    if (!string.IsNullOrWhiteSpace(value.ExecutionToken))
                    {
                        // A null result from FromCertificate is reported as an invalid token.
                        this.Token = ExecutionToken.FromCertificate(value.ExecutionToken, true);

                        // IF license check, continue
                        if (this.Token != null)
                        {
                            // Check Coverage
                            success = this.Token.CoversAll(_licenseService.Licenses.FullLicenses());
                            // Success requires the token to cover every full license held by the
                            // license service. Partial coverage asks the user to try again.
                            if (success == true)
                            {
                                // Passing null starts the sync without a completion callback.
                                this._appOnlineService.StartLicenseSync(null);
                                Message = "License(s) checked.";
                            }
                            else
                            {
                                Message = "Insufficient tokens were returned - please try again.";
                            }
                        }
                        else
                            Message = "An invalid token was returned.";
                    }
                    else
                        Message = "No token was returned.";
                }
                else
                    Message = "The remote call failed - please try again later.";
            }
            catch (Exception x)
            {
                // Any exception in the block, from reading the result, parsing the certificate or
                // checking coverage, is logged and becomes a generic retry message, with success
                // left false.
                AppLog.Output.WriteError("Online License check", "Online License Check", x);
                Message = "Unable to check at this time - please try again later.";
            }

            // Show error message
            if ((success == true) && (_manualStart == false))
                // Done, close the window and imediately return
                ApplicationInstance.Current.Mediator.SendOne<MsgCloseView>(this, new MsgCloseView(true));
            else
                this.Message = Message;
            // Makes WPF re-query command CanExecute handlers, CanRetry among them, now that the
            // tracker has been cleared.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
		#endregion
	}
}
