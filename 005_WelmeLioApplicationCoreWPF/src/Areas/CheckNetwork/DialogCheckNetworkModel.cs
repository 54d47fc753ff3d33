/*
 * View model for the network-check dialog: it starts a connectivity diagnosis through the located
 * online service as soon as it is created and shows the outcome. The service reports completion
 * through a callback that is queued onto the application dispatcher before any bound property
 * changes. The result is plain text on page 0, plus an HTML response on page 1 when the server
 * returned one. Only one diagnosis tracker is held at a time; it decides whether Retry is enabled,
 * whether the close button reads "Cancel" or "Done", and whether progress is shown.
 */
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEB.Direct.API.Model;
using WelmeLio.ApplicationCore.WPF.Component.ViewModel;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.Helper;
using System.Net;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork
{
    public class DialogCheckNetworkModel : BaseComponentViewModel
    {
        private readonly IAppOnlineInteractiveService _appOnlineService;
        private bool _manualStart;
        private ITracker<DiagnosticResponse> _trackerCheck;
        private int _intPageIndex;
        private string _strMessage = string.Empty;
        private string _strMessageHTML = string.Empty;
        private bool _bShowProgress;
        private RelayCommand _rcNavigateInternal;
        private RelayCommand _rcRetry;
        public DialogCheckNetworkModel()
        {
            _appOnlineService = ApplicationInstance.Current.Services.Locate<IAppOnlineInteractiveService>();

            // The constructor runs the same path as the Retry command, so a diagnosis is already
            // running when the dialog first appears.
            ActionRetry(null);
        }

        protected override void DisposeObject()
        {
            // Clearing the tracker through its setter cancels any diagnosis still running.
            TrackerCheck = null;
            base.DisposeObject();
        }

        #region External Properties
        public bool ManualStart
        {
            get { return _manualStart; }
            set { _manualStart = value; }
        }

        public string CloseName
        {
            get
            {
                // A running diagnosis makes the close button read "Cancel"; once the tracker is
                // cleared it reads "Done".
                if (_trackerCheck == null)
                    return "Done";
                return "Cancel";
            }
        }

        public ITracker<DiagnosticResponse> TrackerCheck
        {
            get { return _trackerCheck; }
            // Replacing the tracker cancels the previous one first, so at most one diagnosis stays
            // active; assigning the same instance does nothing.
            private set
            {
                if (!Equals(_trackerCheck, value))
                {
                    if (_trackerCheck != null)
                    {
                        _trackerCheck.Cancel();
                        _trackerCheck = null;
                    }
                    _trackerCheck = value;
                    RaisePropertyChanged("CloseName");
                }
            }
        }

        public int PageIndex
        {
            get { return _intPageIndex; }
            set { SetAndNotify(ref _intPageIndex, value, "PageIndex"); }
        }

        public string Message
        {
            get { return _strMessage; }
            set { SetAndNotify(ref _strMessage, value, "Message"); }
        }
        public string MessageHTML
        {
            get { return _strMessageHTML; }
            // ShowNavigation depends on this text, so it is raised only when SetAndNotify reports
            // that the value changed.
            set { if (SetAndNotify(ref _strMessageHTML, value, "MessageHTML")) RaisePropertyChanged("ShowNavigation"); }
        }
        public bool ShowNavigation
        {
            get { return !string.IsNullOrEmpty(_strMessageHTML); }
        }
        public bool ShowProgress
        {
            get { return _bShowProgress; }
            set { SetAndNotify(ref _bShowProgress, value, "ShowProgress"); }
        }
        #endregion

        #region Data Commands
        public RelayCommand CommandNavigateInternal 
        {
            get { return _rcNavigateInternal ?? (_rcNavigateInternal = new RelayCommand(ActionNavigateInternal)); }
        }

        public RelayCommand CommandRetry
        {
            get { return _rcRetry ?? (_rcRetry = new RelayCommand(ActionRetry, CanRetry)); }
        }
        #endregion

        #region Command Responders
        private void ActionNavigateInternal(object objParams)
        {
            // "message" selects page 0 and "response" selects page 1; any other value, including
            // null, leaves the page unchanged.
            switch (objParams as string)
            {
                case "message":
                    PageIndex = 0;
                    break;
                case "response":
                    PageIndex = 1;
                    break;
            }
        }
        private void ActionRetry(object objParams)
        {
            PageIndex = 0;

            // Assigning through the setter cancels any earlier diagnosis. A null return means the
            // service did not start one, and the message says so.
            TrackerCheck = _appOnlineService.StartVersionCheckDiagnosis(false, ProcessOnlineDiagnosis);

            if (TrackerCheck == null)
                Message = "Unable to start diagnosis.";
            else
                Message = "Diagnosing network connectivity...";
            MessageHTML = string.Empty;
            UpdateProgress();
        }
        private bool CanRetry(object obj)
        {
            // Retry is enabled only while no diagnosis is running.
            return TrackerCheck == null;
        }
        #endregion

        private void ProcessOnlineDiagnosis(ITracker<DiagnosticResponse> tracker)
        {
            Delegate_ProcessOnlineDiagnosis del = Sync_ProcessOnlineDiagnosis;
            // BeginInvoke queues the handler on the application dispatcher, so the bound
            // properties below change on the UI thread whatever thread the service calls back on.
            Application.Current.Dispatcher.BeginInvoke( del, tracker );
        }
        private delegate void Delegate_ProcessOnlineDiagnosis(ITracker<DiagnosticResponse> tracker);

        private void Sync_ProcessOnlineDiagnosis(ITracker<DiagnosticResponse> tracker)
        {

            string strError = string.Empty;
            string strHTML = string.Empty;

            // The tracker is cleared first, which switches CloseName to "Done", lets CanRetry
            // return true, and makes UpdateProgress hide the progress indicator.
            TrackerCheck = null;
            try
            {
                DiagnosticResponse result = tracker.Result;
                if (result.StatusCode == HttpStatusCode.OK)
                    strError = "Internet connectivity good.";
                else
                {
                    // For example, a non-OK status whose response is HTML gives the failure text
                    // here, and that HTML is then shown on page 1.
                    strError = "Internet connection failed.\n\n" + result.Message();
                    if (result.IsResponseHTML)
                    {
                        strHTML = result.Response;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception thrown while reading the result is reported through its inner
                // exception's text.
                strError = e.InnerException?.ToString();
            }

            if (!string.IsNullOrEmpty(strError))
            {
                Message = "Diagnostic results:\n\n" + strError;
                PageIndex = 0;
            }
            if (!string.IsNullOrEmpty(strHTML))
            {
                // Assigned after the text branch, so when an HTML response exists page 1 wins over
                // page 0.
                MessageHTML = strHTML;
                PageIndex = 1;
            }
            UpdateProgress();

            // Makes WPF query CanRetry again so the Retry button re-enables now that the tracker
            // is null.
            CommandManager.InvalidateRequerySuggested();
        }

        private void UpdateProgress()
        {
            ShowProgress = (_trackerCheck != null);
        }
    }
}
