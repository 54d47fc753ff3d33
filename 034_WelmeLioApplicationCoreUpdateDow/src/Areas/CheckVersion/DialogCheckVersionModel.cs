/*
 * View model for checking for and downloading a product update. On construction it queues a
 * version check through the located online service, and the Download command can then start a
 * product download. Each operation is held as a tracker, and its completion callback is re-posted
 * to the application dispatcher before Message and the flags are updated. Swapping or clearing a
 * tracker cancels the old one, switches the progress indicators and the Close caption, and for
 * downloads starts or stops a 150 ms timer that republishes the progress values. Disposing stops
 * the timer and clears both trackers.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEB.Action;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using System;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.UpdateDownload.Constant;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;


namespace WelmeLio.ApplicationCore.UpdateDownload.Areas.CheckVersion
{
    public class DialogCheckVersionModel : BaseComponentViewModel
    {
        #region Construction

        public DialogCheckVersionModel()
        : base(new ZoneArea(ZoneApplication.Current))
        {
            // Resolved once and used for both the version check and the download.
            _appOnlineService = ZoneApplication.Current.Services.Locate<IAppOnlineInteractiveService>();

            Message = @"Checking for the latest version of " + AppEnvironment.ProductName + "...";
            // Queued at Background priority so the check starts only after the constructor returns
            // and higher-priority dispatcher work has run.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action (StartOnlineVersionCheck));

            _timerUpdate.Tick += _timerUpdate_Tick;
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(150);
            // The timer starts disabled. Only TrackerDownload's setter enables it, and only while
            // a download tracker is held.
            _timerUpdate.IsEnabled = false;
        }

        protected override void DisposeObject()
        {
            // The tick handler is detached and the timer stopped first. Setting each tracker to
            // null then goes through its setter, which calls Cancel on any tracker still held.
            _timerUpdate.Tick -= _timerUpdate_Tick;
            _timerUpdate.IsEnabled = false;
            TrackerCheck = null;
            TrackerDownload = null;

            base.DisposeObject();
        }

        #endregion
        #region Data

        private readonly IAppOnlineInteractiveService _appOnlineService;
        /// <summary>
        /// Passed to both StartVersionCheck and StartProductDownload. Because the check is queued,
        /// a value set through LatestVersion right after construction still reaches that check.
        /// </summary>
        private bool _latestVersion;
        private bool _haveNewVersion;
        /// <summary>
        /// Stays null until a successful response parses. It is assigned before the comparison, so
        /// an up-to-date answer also leaves it non-null.
        /// </summary>
        private Version _newVersion;
        /// <summary>
        /// Set only after a download finishes without an exception. CanDownload then stays false,
        /// so the download can't be repeated.
        /// </summary>
        private bool _haveInstall;
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        public Boolean LatestVersion
        {
            get { return _latestVersion; }
            set { _latestVersion = value; }
        }

        public Boolean HaveNewVersion
        {
            get { return _haveNewVersion; }
        }

        public Version NewVersion
        {
            get { return _newVersion; }
        }

        public Boolean HaveInstall
        {
            get { return _haveInstall; }
        }

        #endregion

        #region Properties

        private ITracker<VersionResponse> _trackerCheck;
        private ITracker<AsyncOnlineDownloadResult> _trackerDownload;
        private string _strMessage;
        private bool _bShowCheck;
        private bool _bShowDownload;
        private bool _bEnableDownload;

        public String Message
        {
            get { return _strMessage; }
            set { SetAndNotify(ref _strMessage, value, "Message"); }
        }

        public Boolean ShowCheckProgress
        {
            get { return _bShowCheck; }
            set { SetAndNotify(ref _bShowCheck, value, "ShowCheckProgress"); }
        }

        public Boolean ShowDownloadProgress
        {
            get { return _bShowDownload; }
            set { SetAndNotify(ref _bShowDownload, value, "ShowDownloadProgress"); }
        }

        public Boolean EnableDownload
        {
            get { return _bEnableDownload; }
            set { SetAndNotify(ref _bEnableDownload, value, "EnableDownload"); }
        }

        public int DownloadSize
        {
            // Read live from the tracker. The view learns of changes only through the timer tick,
            // and the value is 0 when no download is held.
            get { return _trackerDownload != null ? _trackerDownload.TaskSize : 0; }
        }

        public int DownloadPosition
        {
            get { return _trackerDownload != null ? _trackerDownload.TaskPosition : 0; }
        }

        #endregion
        #region ReferenceTarget

        public ITracker<VersionResponse> TrackerCheck
        {
            get { return _trackerCheck; }
            private set
            {
                // Assigning the same tracker does nothing. A different value cancels the old
                // tracker first, so at most one check is held at a time. CloseName is raised here
                // because its caption depends on both trackers.
                if (!Equals(_trackerCheck, value))
                {
                    if (_trackerCheck != null)
                    {
                        _trackerCheck.Cancel();
                        _trackerCheck = null;
                    }
                    _trackerCheck = value;

                    ShowCheckProgress = (_trackerCheck != null);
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
                    if (_trackerDownload != null)
                    {
                        _trackerDownload.Cancel();
                        _trackerDownload = null;
                    }
                    _trackerDownload = value;

                    ShowDownloadProgress = (_trackerDownload != null);
                    // The timer runs exactly while a download tracker is held, polling its
                    // progress.
                    _timerUpdate.IsEnabled = (_trackerDownload != null);
                    RaisePropertyChanged("CloseName");
                }
            }
        }

        public String CloseName
        {
            // For example, a running check gives "Cancel", and once Sync_ProcessOnlineVersion
            // clears TrackerCheck it gives "Done".
            get { return ((TrackerCheck == null) && (TrackerDownload == null)) ? "Done" : "Cancel"; }
        }

        #endregion
        #region FunctionTarget

        public void AdjustVersion(Func<Version, Version> funcAdjust)
        {
            // funcAdjust receives null if no check has succeeded yet. The result is stored without
            // notifying the view, and Message keeps its old text.
            _newVersion = funcAdjust.Invoke(_newVersion);
        }

        #endregion
        #region CommandReflection

        private RelayCommand _rcDownload;

        public RelayCommand CommandDownload
        {
            get { return _rcDownload ?? (_rcDownload = new RelayCommand(ActionDownload, CanDownload)); }
        }

        private void ActionDownload(object objParams)
        {
            StartDownload();
        }

        private bool CanDownload(object obj)
        {
            // Example: a newer version sets EnableDownload, so the command is enabled.
            // StartDownload's tracker disables it, and a later success keeps it disabled through
            // _haveInstall. After a failed download the tracker is null and _haveInstall is false,
            // so the command is enabled again.
            return ((EnableDownload == true) && (TrackerDownload == null) && (_haveInstall == false));
        }

        #endregion

        #region Version callback

        private delegate void Delegate_ProcessOnlineVersion(ITracker<VersionResponse> tracker);

        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            RaisePropertyChanged("DownloadSize");
            RaisePropertyChanged("DownloadPosition");
        }

        private void StartOnlineVersionCheck()
        {
            // Clearing any download first cancels it, and the new check tracker replaces and
            // cancels any earlier one.
            TrackerDownload = null;
            TrackerCheck = _appOnlineService.StartVersionCheck(_latestVersion, ProcessOnlineVersion);
        }

        private void ProcessOnlineVersion(ITracker<VersionResponse> tracker)
        {
            Delegate_ProcessOnlineVersion del = Sync_ProcessOnlineVersion;

            // The callback isn't assumed to run on the UI thread, so the handling is re-posted to
            // the dispatcher, where property notifications and CommandManager are used.
            Application.Current.Dispatcher.BeginInvoke(del, new Object[] { tracker });
        }

        private void Sync_ProcessOnlineVersion(ITracker<VersionResponse> tracker)
        {
            // Cleared before inspecting the result, so check progress hides and CloseName turns to
            // "Done" whatever the outcome.
            TrackerCheck = null;

            try
            {
                // Only this exact, case-sensitive status string counts as success. Any other
                // status shows the response's own Message.
                if (tracker.Result.StatusCode == @"SUCESS")
                {
                    // Example: product 2.3.0 with latest 2.4.1 offers the download, while a latest
                    // of 2.3.0 is not greater and reports up to date. An exception from reading
                    // the result or parsing either version lands in the catch.
                    Version versionCurrent = new Version(AppEnvironment.ProductVersion);

                    _newVersion = new Version(tracker.Result.LatestVersion);
                    if (_newVersion > versionCurrent)
                    {
                        Message = @"There is a new version of " + AppEnvironment.ProductName + " available (" + tracker.Result.LatestVersion + ").\n\nWould you like to download it?";
                        EnableDownload = true;
                        _haveNewVersion = true;
                    }
                    else
                    {
                        Message = @"" + AppEnvironment.ProductName + " is up to date.";
                    }
                }
                else
                {
                    Message = tracker.Result.Message;
                }
            }
            catch (Exception ex)
            {
                Message = @"Unable to check at this time - please try again later.";
                AppLog.Output.WriteError(@"Online version check", @"Online Version Check", ex);
            }

            // Makes WPF re-query CanExecute so the Download command sees the new EnableDownload
            // value.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
        #region Download

        private delegate void Delegate_ProcessDownload(ITracker<AsyncOnlineDownloadResult> tracker);

        private void StartDownload()
        {
            string strDirectory = AppEnvironment.MakeApplicationSubDirectory(@"New Version");
            License license = AppLicenses.PrimaryLicense;

            // With no primary license nothing starts, and Message stays unchanged.
            if (license != null)
            {
                TrackerDownload = _appOnlineService.StartProductDownload(_latestVersion,
                                                                     strDirectory, ProcessDownload,
                                                                     UpdateConstants.DOWNLOAD_END_MARKER);
                // Cleared after the download starts, which cancels any check still held.
                TrackerCheck = null;
            }
        }

        private void ProcessDownload(ITracker<AsyncOnlineDownloadResult> tracker)
        {
            Delegate_ProcessDownload del = Sync_ProcessDownload;

            Application.Current.Dispatcher.BeginInvoke(del, new Object[] { tracker });
        }

        private void Sync_ProcessDownload(ITracker<AsyncOnlineDownloadResult> tracker)
        {
            // Clearing the tracker stops the progress timer and hides download progress before the
            // outcome is reported.
            TrackerDownload = null;

            try
            {
                // Result is read only so that any exception it raises lands in the catch, leaving
                // _haveInstall false so the download can be offered again.
                _ = tracker.Result;
                Message = @"A new version of " + AppEnvironment.ProductName + " was downloaded.\n\nPlease return to the application for installation options.";
                _haveInstall = true;
            }
            catch (Exception ex)
            {
                Message = @"Unable to download at this time - please try again later.";
                AppLog.Output.WriteError(@"Online download", @"Online Version Check", ex);
            }
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
    }
}
