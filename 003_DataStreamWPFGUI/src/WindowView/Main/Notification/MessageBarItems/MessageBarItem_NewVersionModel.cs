/*
 * Drives the new-version message bar by polling the update service every 150 ms through a
 * DispatcherTimer. When the service's LastStateChange moves, it maps the service's current state
 * to a status text and to flags that show the download or the install buttons. States with nothing
 * to offer close the bar through the host. The commands start a check, mark the update to install
 * when the app closes, close all windows, or open license links. The service is looked up with
 * TryLocate, so it may be absent; then the timer does nothing and the commands that need the
 * service are disabled.
 */
using DataStream.WPFGUI.Contract;
using DataStream.WPFGUI.WindowView.Main.Notification.Interface;
using DataStream.WPFGUI.WindowView.Main.Notification.MessageBar;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Helper;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Windows.API;
using System;
using System.Windows.Threading;

namespace DataStream.WPFGUI.WindowView.Main.Notification.MessageBarItems
{
    public class MessageBarItem_NewVersionModel : MessageBarItemModel, IMessageBarItem, IDisposable
    {
        #region State & Dependency Fields
        private IAppUpdateService _appUpdateService;
        /// <summary>
        /// Starts at MinValue, so the first tick whose LastStateChange differs from it triggers a
        /// refresh.
        /// </summary>
        private DateTime _lastUpdateChange = DateTime.MinValue;
        private string _updateStateMessage = string.Empty;
        private UpdateStateModel _updateState;
        private bool _showDownload;
        private bool _showInstall;
        /// <summary>
        /// DispatcherTimer ticks on the dispatcher of the thread that created it, so this model
        /// must be built on the UI thread for the property changes to reach the bindings.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        private RelayCommand _relayCmdDownloadBack;
        private RelayCommand _relayCmdDownloadNow;
        private RelayCommand _relayCmdInstallClose;
        private RelayCommand _relayCmdInstallNow;
        private RelayCommand _relayCmdViewHistory;
        private RelayCommand _relayCmdViewDownload;
        #endregion
        #region Initialization
        public MessageBarItem_NewVersionModel(IMessageBarHost messageBarHost) : base(messageBarHost)
        {
            // TryLocate may leave this null, and every path that uses the service checks for that
            // first.
            _appUpdateService = ZoneApplication.Current.Services.TryLocate<IAppUpdateService>();

            _timerUpdate.Tick += new EventHandler(_timerUpdate_Tick);
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(150);
            // Enabling here starts polling as soon as the item exists; only DisposeObject stops
            // it.
            _timerUpdate.IsEnabled = true;
        }

        protected override void DisposeObject()
        {
            // A new delegate unsubscribes the handler because delegates compare by target and
            // method. Disabling the timer stops further ticks on the disposed item.
            _timerUpdate.Tick -= new EventHandler(_timerUpdate_Tick);
            _timerUpdate.IsEnabled = false;

            _appUpdateService = null;
            base.DisposeObject();
        }

        #endregion
        #region Public Properties
        public string UpdateStatus
        {
            get => _updateStateMessage;
            set => SetAndNotify(ref _updateStateMessage, value);
        }
        /// <summary>
        /// True when either button group is shown; the setters below raise its change whenever one
        /// of the two flags changes.
        /// </summary>
        public bool ShowOptions => _showDownload || _showInstall;
        public bool ShowDownload
        {
            get => _showDownload;
            set
            {
                // ShowOptions is announced only when SetAndNotify reports a real change.
                if (SetAndNotify(ref _showDownload, value))
                {
                    RaisePropertyChanged("ShowOptions");
                }
            }
        }
        public bool ShowInstall
        {
            get => _showInstall;
            set
            {
                if (SetAndNotify(ref _showInstall, value))
                {
                    RaisePropertyChanged("ShowOptions");
                }
            }
        }

        /// <summary>
        /// Commands are created on first read and reused, so bindings always get the same instance.
        /// </summary>
        public RelayCommand CommandDownloadBack => _relayCmdDownloadBack ?? (_relayCmdDownloadBack = new RelayCommand(ActionDownloadBack, CanDownloadBack));
        public RelayCommand CommandDownloadNow => _relayCmdDownloadNow ?? (_relayCmdDownloadNow = new RelayCommand(ActionDownloadNow, CanDownloadNow));
        public RelayCommand CommandInstallClose => _relayCmdInstallClose ?? (_relayCmdInstallClose = new RelayCommand(ActionInstallClose, CanInstallClose));
        public RelayCommand CommandInstallNow => _relayCmdInstallNow ?? (_relayCmdInstallNow = new RelayCommand(ActionInstallNow, CanInstallNow));
        public RelayCommand CommandViewHistory => _relayCmdViewHistory ?? (_relayCmdViewHistory = new RelayCommand(ActionViewHistory));
        public RelayCommand CommandViewDownload => _relayCmdViewDownload ?? (_relayCmdViewDownload = new RelayCommand(ActionViewDownload));
        #endregion
        #region Command Actions
        /// <summary>
        /// Asks the service for a new check, then closes the bar. Closing disposes this item, so
        /// nothing may follow that call.
        /// </summary>
        private void ActionDownloadBack(object objParam)
        {
            if (_appUpdateService == null)
            {
                return;
            }

            _appUpdateService.StartCheck();
            MessageBar.CloseMessageBar();
        }
        /// <summary>
        /// Returns false while no update service was found, so the bound button is disabled.
        /// </summary>
        private bool CanDownloadBack(object obj)
        {
            if (_appUpdateService == null)
            {
                return false;
            }
            return true;
        }

        private void ActionDownloadNow(object objParam)
        {
            if (_appUpdateService == null)
            {
                return;
            }

            // Sends MsgShowCheckVersion up the zone hierarchy and leaves the bar open.
            ZoneApplication.Current.SendOneBubble(this, new MsgShowCheckVersion());
        }
        private bool CanDownloadNow(object obj)
        {
            if (_appUpdateService == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets InstallOnClose and then closes the bar; the install waits until the application
        /// closes.
        /// </summary>
        private void ActionInstallClose(object objParam)
        {
            if (_appUpdateService == null)
            {
                return;
            }

            _appUpdateService.InstallOnClose = true;
            MessageBar.CloseMessageBar();
        }
        private bool CanInstallClose(object obj)
        {
            if (_appUpdateService == null)
            {
                return false;
            }
            return true;
        }

        private void ActionInstallNow(object objParam)
        {
            if (_appUpdateService == null)
            {
                return;
            }

            // The window manager may be missing; the null-conditional call then skips closing
            // windows, but InstallOnClose is still set and the bar still closes.
            IDataStreamWindowManagerService wm = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<IDataStreamWindowManagerService>();
            _appUpdateService.InstallOnClose = true;
            wm?.CloseAllWindows();
            MessageBar.CloseMessageBar();
        }
        private bool CanInstallNow(object obj)
        {
            if (_appUpdateService == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works without the update service. With no primary license nothing is sent; otherwise a
        /// MsgOpenLink goes to the mediator with the license's HistoryURL.
        /// </summary>
        private void ActionViewHistory(object objParam)
        {
            License license = MessageBar.AppLicenses.PrimaryLicense;
            if (license != null)
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(license.HistoryURL));
            }

        }

        private void ActionViewDownload(object objParam)
        {
            License license = MessageBar.AppLicenses.PrimaryLicense;
            if (license != null)
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(license.DownloadURL));
            }
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Each tick compares the service's LastStateChange with the last value seen, so the status
        /// is rebuilt only when the service reports a change.
        /// </summary>
        private void _timerUpdate_Tick(object sender, System.EventArgs e)
        {
            if (_appUpdateService == null)
            {
                return;
            }

            if (_appUpdateService.LastStateChange != _lastUpdateChange)
            {
                _lastUpdateChange = _appUpdateService.LastStateChange;
                _updateState = _appUpdateService.CurrentState;
                UpdateUpdateStatus();
            }
        }

        /// <summary>
        /// Maps the state to flags. InstallDownloaded shows Install. VersionAvailable shows
        /// Download. VersionChecking and VersionUpToDate show only the message. A null state or any
        /// other state closes the bar.
        /// </summary>
        private void UpdateUpdateStatus()
        {
            bool hasUpdate = false;
            bool showDownload = false;
            bool showInstall = false;

            if (_updateState != null)
            {
                switch (_updateState.UpdateState)
                {
                    case UpdateState.InstallDownloaded:
                        hasUpdate = true;
                        showInstall = true;
                        break;
                    case UpdateState.VersionChecking:
                    case UpdateState.VersionUpToDate:
                        hasUpdate = true;
                        break;
                    case UpdateState.VersionAvailable:
                        hasUpdate = true;
                        showDownload = true;
                        break;
                }
            }

            // Closing disposes this item and stops the timer, so the method returns at once and
            // touches no more state.
            if (!hasUpdate)
            {
                MessageBar.CloseMessageBar();
                return;
            }

            // The text comes from SharedStateHelper and uses the product name from the host's
            // environment service. The two flags are then set, and each raises ShowOptions if it
            // changed.
            UpdateStatus = SharedStateHelper.GetStateMessage(_updateState, MessageBar.AppEnvironment.ProductName);
            ShowDownload = showDownload;
            ShowInstall = showInstall;
        }
        #endregion
    }
}
