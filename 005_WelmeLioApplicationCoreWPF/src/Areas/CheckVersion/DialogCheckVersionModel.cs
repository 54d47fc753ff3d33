/*
 * View model for the version-check dialog: it reflects the state of the shared update service
 * rather than owning a check itself. It starts a version check only when the service exists and is
 * idle, then polls the service every 150 ms. Whenever the service's LastStateChange timestamp
 * moves, it rebuilds the message, flags and trackers from the service. Download and Install
 * commands are enabled from those flags. Install closes the dialog through a MsgCloseView message
 * that the matching window handles.
 */
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Action;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.WPFGUI.Theme;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Helper;
using WelmeLio.ApplicationCore.WPF.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckVersion
{
    public class DialogCheckVersionModel : BaseComponentViewModel
    {
        private readonly IAppUpdateService _updateService;
        private ITracker<VersionResponse> _trackerCheck;
        private ITracker<AsyncOnlineDownloadResult> _trackerDownload;
        private UpdateStateModel _updateState;
        private string _strMessage;
        private bool _bShowCheckProgress;
        private bool _bShowDownloadProgress;
        private bool _haveUpdate;
        private bool _haveInstall;
        private RelayCommand _rcDownload;
        private RelayCommand _rcInstall;
        /// <summary>
        /// Runs on the UI dispatcher, so the tick handler can set bound properties directly.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        /// <summary>
        /// Starts at DateTime.MinValue, so the first tick whose service timestamp differs from it
        /// triggers a full refresh.
        /// </summary>
        private DateTime _lastUpdateChange = DateTime.MinValue;

        public DialogCheckVersionModel()
        {
            // TryLocate can return null, so every path that uses the service either checks it or
            // depends on flags that only a service state can set.
            _updateService = ApplicationInstance.Current.Services.TryLocate<IAppUpdateService>();
            if (_updateService != null && !_updateService.IsActive)
                TrackerCheck = _updateService.StartCheck();
            UpdateUpdateStatus();

            _timerUpdate.Tick += _timerUpdate_Tick;
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(150);
            _timerUpdate.IsEnabled = true;
        }

        protected override void DisposeObject()
        {
            // The handler is removed and the timer stopped so polling ends when the view model is
            // disposed.
            _timerUpdate.Tick -= _timerUpdate_Tick;
            _timerUpdate.IsEnabled = false;
            base.DisposeObject();
        }

        #region External Properties
        public string Message
        {
            get { return _strMessage; }
            set { SetAndNotify(ref _strMessage, value, "Message"); }
        }
        public bool HaveUpdate
        {
            get { return _haveUpdate; }
            set { SetAndNotify(ref _haveUpdate, value, "HaveUpdate"); }
        }
        public bool HaveInstall
        {
            get { return _haveInstall; }
            set { SetAndNotify(ref _haveInstall, value, "HaveInstall"); }
        }
        public bool ShowCheckProgress
        {
            get { return _bShowCheckProgress; }
            set { SetAndNotify(ref _bShowCheckProgress, value, "ShowCheckProgress"); }
        }
        public bool ShowDownloadProgress
        {
            get { return _bShowDownloadProgress; }
            set { SetAndNotify(ref _bShowDownloadProgress, value, "ShowDownloadProgress"); }
        }
        public int DownloadSize
        {
            get
            {
                // Without a download tracker, size and position both read 0.
                if (_trackerDownload != null)
                    return _trackerDownload.TaskSize;
                return 0;
            }
        }
        public int DownloadPosition
        {
            get
            {
                if (_trackerDownload != null)
                    return _trackerDownload.TaskPosition;
                return 0;
            }
        }

        public ITracker<VersionResponse> TrackerCheck
        {
            get { return _trackerCheck; }
            private set
            {
                if (!Equals(_trackerCheck, value))
                {
                    _trackerCheck = value;
                    // Progress visibility follows the tracker: any non-null tracker shows the
                    // indicator, and CloseName is raised because it depends on both trackers.
                    ShowCheckProgress = _trackerCheck != null;
                    RaisePropertyChanged("CloseName");
                }
            }
        }

        public ITracker<AsyncOnlineDownloadResult> TrackerDownload
        {
            get { return _trackerDownload; }
            private set
            {
                if (!Equals(_trackerDownload, value))
                {
                    _trackerDownload = value;
                    ShowDownloadProgress = _trackerDownload != null;
                    RaisePropertyChanged("CloseName");
                }
            }
        }

        public string CloseName
        {
            get
            {
                // "Done" only when neither a check nor a download is running; otherwise "Cancel".
                if (_trackerCheck == null && _trackerDownload == null)
                    return "Done";
                return "Cancel";
            }
        }
        #endregion

        #region Data Commands
        public RelayCommand CommandDownload
        {
            get { return _rcDownload ?? (_rcDownload = new RelayCommand(ActionDownload, CanDownload)); }
        }

        public RelayCommand CommandInstall
        {
            get { return _rcInstall ?? (_rcInstall = new RelayCommand(ActionInstall, CanInstall)); }
        }
        #endregion

        #region Command Responders
        private void ActionDownload(object objParams)
        {
            // CanDownload only allows this when HaveUpdate is set, and that flag comes only from a
            // state reported by the service.
            TrackerDownload = _updateService.StartDownload();
        }
        private bool CanDownload(object obj)
        {
            // Enabled when an update is available, nothing is downloaded yet, and no download is
            // running.
            return _haveUpdate && !_haveInstall && _trackerDownload == null;
        }
        private void ActionInstall(object objParams)
        {
            if (_updateService == null)
                return;

            // Installation is deferred: the service is flagged to install on close, and the close
            // message with a true result lets the window close itself.
            _updateService.InstallOnClose = true;
            ApplicationInstance.Current.Mediator.SendOne<MsgCloseView>(this, new MsgCloseView(true));
        }
        private bool CanInstall(object obj)
        {
            // Enabled once the install is downloaded and no download tracker is active.
            return _haveInstall && _trackerDownload == null;
        }
        #endregion

        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            if (_updateService == null)
                return;

            // The service's timestamp marks a state change. Status is rebuilt first, then the
            // trackers are assigned, so a tracker whose reference changed sets the progress flags
            // last.
            if (_updateService.LastStateChange != _lastUpdateChange)
            {
                _lastUpdateChange = _updateService.LastStateChange;
                UpdateUpdateStatus();
                TrackerCheck = _updateService.TrackerCheck;
                TrackerDownload = _updateService.TrackerDownload;
                // Forces WPF to query CanDownload and CanInstall again after the flags change.
                CommandManager.InvalidateRequerySuggested();
            }
            if (_trackerDownload != null)
            {
                // Raised on every tick while downloading, so bindings re-read the tracker's size
                // and position about every 150 ms.
                RaisePropertyChanged("DownloadSize");
                RaisePropertyChanged("DownloadPosition");
            }
        }

        private void UpdateUpdateStatus()
        {
            bool bCheckProgress = false;
            bool bDownloadProgress = false;
            bool bHaveUpdate = false;
            bool bHaveInstall = false;

            // With no service, or no state from it, every flag stays false and only the message is
            // produced, from a null state.
            _updateState = _updateService != null ? _updateService.CurrentState : null;
            if (_updateState != null)
            {
                // For example, InstallDownloading sets both HaveUpdate and download progress, so
                // Download stays disabled because a download is already running. States not listed
                // here leave every flag false.
                switch (_updateState.UpdateState)
                {
                    case UpdateState.VersionChecking:
                        bCheckProgress = true;
                        break;
                    case UpdateState.VersionAvailable:
                        bHaveUpdate = true;
                        break;
                    case UpdateState.InstallDownloading:
                        bHaveUpdate = true;
                        bDownloadProgress = true;
                        break;
                    case UpdateState.InstallDownloaded:
                        bHaveInstall = true;
                        break;
                }
            }

            Message = SharedStateHelper.GetStateMessage(_updateState, AppEnvironment.ProductName);
            ShowCheckProgress = bCheckProgress;
            ShowDownloadProgress = bDownloadProgress;
            HaveUpdate = bHaveUpdate;
            HaveInstall = bHaveInstall;
        }
    }
}
