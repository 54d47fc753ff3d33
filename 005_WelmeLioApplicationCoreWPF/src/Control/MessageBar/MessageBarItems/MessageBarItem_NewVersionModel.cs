/*
 * Shows update progress in a message bar item and offers download and install choices. A
 * DispatcherTimer polls the update service every 150 ms and, when the service's LastStateChange
 * differs from the last one seen, copies CurrentState and recomputes the message and option flags.
 * States needing no attention close the bar. DisposeObject stops the polling and drops the service
 * reference.
 */
using System;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Model;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Helper;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.EntityRelationship.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;

namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.MessageBarItems
{
	public class MessageBarItem_NewVersionModel : MessageBarItemModel
	{
		#region private
		
		/// <summary>
		/// Located once at construction; when null, the four download and install commands report
		/// they cannot execute and the timer tick does nothing.
		/// </summary>
		private IAppUpdateService _appUpdateService;
		private readonly Action _closeWindows;
		private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
		/// <summary>
		/// Starting at MinValue lets the first tick pick up the service state unless its timestamp
		/// is also MinValue.
		/// </summary>
		private DateTime _lastUpdateChange = DateTime.MinValue;
		private UpdateStateModel _updateState;
		private string _updateStateMessage = string.Empty;
		private bool _showDownload;
		private bool _showInstall;
		private RelayCommand _relayCmdDownloadBack;
		private RelayCommand _relayCmdDownloadNow;
		private RelayCommand _relayCmdInstallClose;
		private RelayCommand _relayCmdInstallNow;
		private RelayCommand _relayCmdViewHistory;
		private RelayCommand _relayCmdViewDownload;
		#endregion private

		#region construction and destruction

		/// <summary>
		/// closeWindows may be null; only the install-now action uses it.
		/// </summary>
		public MessageBarItem_NewVersionModel(Action closeWindows)
		{
			// store passed params
			_closeWindows = closeWindows;
			// get update services for easy access
			_appUpdateService = ApplicationInstance.Current.Services.TryLocate<IAppUpdateService>();
			// create a timer to check for update status changes
			_timerUpdate.Tick += _timerUpdate_Tick;
			// The timer ticks on the dispatcher thread that created it, so the status properties
			// change on that thread.
			_timerUpdate.Interval = TimeSpan.FromMilliseconds(150D);
			_timerUpdate.IsEnabled = true;
		}

		protected override void DisposeObject()
		{
			// stop the update status timer
			_timerUpdate.Tick -= _timerUpdate_Tick;
			// Unsubscribing and disabling the timer keeps further ticks from touching this model
			// after disposal.
			_timerUpdate.IsEnabled = false;
			// remove any service reference
			_appUpdateService = null;
			// now base dispose
			base.DisposeObject();
		}

		#endregion construction and destruction

		#region view model

		public String UpdateStatus
		{
			get { return _updateStateMessage; }
			set { SetAndNotify(ref _updateStateMessage, value); }
		}

		public Boolean ShowOptions
		{
			// Has no setter; ShowDownload and ShowInstall raise its change notification when
			// either of them actually changes.
			get { return (_showDownload || _showInstall); }
		}
		public Boolean ShowDownload
		{
			get { return _showDownload; }
			set
			{ if (SetAndNotify(ref _showDownload, value))
				RaisePropertyChanged("ShowOptions"); }
		}
		public Boolean ShowInstall
		{
			get { return _showInstall; }
			set
			{ if (SetAndNotify(ref _showInstall, value))
				RaisePropertyChanged("ShowOptions"); }
		}

		public RelayCommand CommandDownloadBack
		{
			get
			{
				if (_relayCmdDownloadBack == null)
				{
					// Created on first read and cached, so bindings always receive the same
					// command instance.
					_relayCmdDownloadBack = new RelayCommand(ActionDownloadBack, CanDownloadBack);
				}
				return _relayCmdDownloadBack;
			}
		}
		public RelayCommand CommandDownloadNow
		{
			get
			{
				if (_relayCmdDownloadNow == null)
				{
					_relayCmdDownloadNow = new RelayCommand(ActionDownloadNow, CanDownloadNow);
				}
				return _relayCmdDownloadNow;
			}
		}
		public RelayCommand CommandInstallClose
		{
			get
			{
				if (_relayCmdInstallClose == null)
				{
					_relayCmdInstallClose = new RelayCommand(ActionInstallClose, CanInstallClose);
				}
				return _relayCmdInstallClose;
			}
		}
		public RelayCommand CommandInstallNow
		{
			get
			{
				if (_relayCmdInstallNow == null)
				{
					_relayCmdInstallNow = new RelayCommand(ActionInstallNow, CanInstallNow);
				}
				return _relayCmdInstallNow;
			}
		}
		public RelayCommand CommandViewHistory
		{
			get
			{
				if (_relayCmdViewHistory == null)
				{
					_relayCmdViewHistory = new RelayCommand(ActionViewHistory);
				}
				return _relayCmdViewHistory;
			}
		}
		public RelayCommand CommandViewDownload
		{
			get
			{
				if (_relayCmdViewDownload == null)
				{
					_relayCmdViewDownload = new RelayCommand(ActionViewDownload);
				}
				return _relayCmdViewDownload;
			}
		}
		/// <summary>
		/// Asks the service to run the version check again and then closes this bar.
		/// </summary>
		private void ActionDownloadBack(Object objParam)
		{
			// guard
			if (_appUpdateService == null) { return; }
			// start the version check
			_appUpdateService.StartCheck();
			// close this messagebox
			MessageBar.CloseMessageBar();
		}
		private Boolean CanDownloadBack(Object obj)
		{
			// check state
			if (_appUpdateService == null) { return false; }
			return true;
		}
		/// <summary>
		/// Only sends a request to show the version check window; the bar stays open.
		/// </summary>
		private void ActionDownloadNow(Object objParam)
		{

			// guard
			if (_appUpdateService == null) { return; }
			// show the check window
			this.SendMessageBubbleOne(new MsgShowCheckVersion(), true);
		}
		private Boolean CanDownloadNow(Object obj)
		{
			// check state
			if (_appUpdateService == null) { return false; }
			return true;
		}
		/// <summary>
		/// Marks the update for installation when the application closes, then dismisses the bar
		/// without closing anything else.
		/// </summary>
		private void ActionInstallClose(Object objParam)
		{
			// guard
			if (_appUpdateService == null) { return; }
			// set the installation state
			_appUpdateService.InstallOnClose = true;
			// close the message bar
			MessageBar.CloseMessageBar();
		}
		private Boolean CanInstallClose(Object obj)
		{
			// check state
			if (_appUpdateService == null) { return false; }
			return true;
		}
		/// <summary>
		/// Sets install-on-close before invoking the close delegate, when one was passed, and
		/// closes the bar last.
		/// </summary>
		private void ActionInstallNow(Object objParam)
		{
			// guard
			if (_appUpdateService == null) { return; }
			// set the installation state
			_appUpdateService.InstallOnClose = true;
			// close the app if delegate passed
			if (_closeWindows != null)
				_closeWindows();
			// close the message bar
			MessageBar.CloseMessageBar();
		}
		private Boolean CanInstallNow(Object obj)
		{
			// check state
			if (_appUpdateService == null) { return false; }
			return true;
		}
		private void ActionViewHistory(Object objParam)
		{
			// Opens the primary license's history link through the mediator; nothing happens when
			// there is no primary license.
			License current = MessageBar.AppLicenses.PrimaryLicense;
			if(current != null)
				ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(current.HistoryURL));
		}
		private void ActionViewDownload(Object objParam)
		{
			// Same as the history action but with the download link.
			License current = MessageBar.AppLicenses.PrimaryLicense;
			if (current != null)
				ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(current.DownloadURL));
		}
		/// <summary>
		/// The timestamp comparison keeps an idle tick cheap; the status is recomputed only after
		/// the service reports a new state change.
		/// </summary>
		private void _timerUpdate_Tick(Object sender, EventArgs e)
		{
			// gaurd
			if (_appUpdateService == null) { return; }
			// first check if any update -> do this before any early exit in this routine
			if (_appUpdateService.LastStateChange != _lastUpdateChange)
			{
				// set last update now
				_lastUpdateChange = _appUpdateService.LastStateChange;
				// get copy of the state
				_updateState = _appUpdateService.CurrentState;
				// also call UpdateStatus since new state available
				UpdateUpdateStatus();
			}
		}
		/// <summary>
		/// Maps the state to visibility: no state or up to date closes the bar, as does any state
		/// not listed; checking and online error show only the message; an available version adds
		/// the download options; a downloaded install adds the install options.
		/// </summary>
		private void UpdateUpdateStatus()
		{
			// local
			Boolean show = false;
			Boolean download = false;
			Boolean install = false;
			// guard present
			if (_updateState != null)
			{
				// check state
				switch (_updateState.UpdateState)
				{
					case UpdateState.VersionUpToDate:
						break;
					case UpdateState.VersionChecking:
					case UpdateState.OnlineError:
						show = true;
						break;
					case UpdateState.VersionAvailable:
						show = true;
						download = true;
						break;
					case UpdateState.InstallDownloaded:
						show = true;
						install = true;
						break;
				}
			}
			// make final
			if (!show)
			{
				// Returning here leaves the message and option flags at their previous values.
				MessageBar.CloseMessageBar();
				return;
			}
			// set the new status
			UpdateStatus = SharedStateHelper.GetStateMessage(_updateState, MessageBar.AppEnvironment.ProductName);
			// Each setter notifies only on a real change and then also raises ShowOptions, so the
			// options area follows both flags.
			ShowDownload = download;
			ShowInstall = install;
		}
		#endregion view model

	}

}
