/*
 * Runs the application's update cycle: a periodic online version check, an optional download of
 * the new build into a "New Version" subfolder, and installation of that build when the
 * application closes. PeriodCheck, StartCheck and StartDownload launch tracker-based online calls
 * whose callbacks are queued onto the WPF dispatcher, where the Sync_ methods update one shared
 * UpdateStateModel. Every state change is persisted through State_Save into the update folder, so
 * IScopeApplication.InitialiseApplication must run first to locate the services, set the folder
 * and load the state. At most one tracker, check or download, runs at a time, and CloseApplication
 * cancels any in flight before starting a pending install.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Constant;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Helper;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Action;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;

namespace WelmeLio.ApplicationCore.WPF.Services
{
	public class AppUpdateService : IAppUpdateService, IService, IScopeApplication
	{
		/// <summary>
		/// Stamped by every State_Save and exposed as LastStateChange.
		/// </summary>
		private DateTime _lastStateChange = DateTime.Now;
		private IAppOnlineInteractiveService _appOnlineService;
		private IAppEnvironmentService _appEnvironmentService;
		private IAppFacilitiesService _facilitiesService;

		/// <summary>
		/// Folder for downloaded installers and the persisted state; set in InitialiseApplication.
		/// </summary>
		private string _updatePath;
		/// <summary>
		/// Null until State_Load runs, which is why State_Save checks it.
		/// </summary>
		private UpdateStateModel _currentState;

		/// <summary>
		/// Throttle for PeriodCheck: at most one pass per _checkFrequency, which is 30 minutes or 5
		/// in test mode.
		/// </summary>
		private DateTime _lastPeriodCheck = DateTime.Now;
		private TimeSpan _checkFrequency = TimeSpan.FromMinutes(30);
		/// <summary>
		/// Minimum gap between update prompts; ShouldShowUpdate, ShowUpdate and PauseUpdate all
		/// measure LastDisplay against it.
		/// </summary>
		private readonly TimeSpan _displayFrequency = TimeSpan.FromHours(12);

		/// <summary>
		/// Read from settings only when the install mode is known; otherwise it stays false.
		/// </summary>
		private bool _autoDownload;
		private bool _installOnClose;
		private bool _testMode;

		private ITracker<VersionResponse> _trackerCheck;
		private ITracker<AsyncOnlineDownloadResult> _trackerDownload;

		#region Constructors

		public AppUpdateService()
		{
		}

		#endregion

		#region Public Methods

		public UpdateStateModel CurrentState
		{
			get
			{
				return _currentState;
			}
		}

		public DateTime LastStateChange
		{
			get
			{
				return _lastStateChange;
			}
		}

		public bool InstallOnClose
		{
			get
			{
				return _installOnClose;
			}
			set
			{
				// One-way latch: once true it can never be set back to false, so a requested
				// install on close stays requested.
				if (!_installOnClose)
				{
					if (value)
					{
						_installOnClose = value;
					}
				}
			}
		}

		public bool IsActive
		{
			get
			{
				// True while either a version check or a download is in flight.
				return TrackerCheck != null || TrackerDownload != null;
			}
		}

		public ITracker<VersionResponse> TrackerCheck
		{
			get
			{
				return _trackerCheck;
			}
			private set
			{
				// Replacing a tracker, even with null, cancels the previous one first; the Sync_
				// handlers clear the field directly instead, so a finished tracker is not
				// cancelled.
				if (!Equals(_trackerCheck, value))
				{
					if (_trackerCheck != null)
					{
						_trackerCheck.Cancel();
						_trackerCheck = null;
					}

					_trackerCheck = value;
				}
			}
		}

		public ITracker<AsyncOnlineDownloadResult> TrackerDownload
		{
			get
			{
				return _trackerDownload;
			}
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
				}
			}
		}

		public ITracker<VersionResponse> StartCheck()
		{
			return StartOnlineVersionCheck(false);
		}

		public ITracker<AsyncOnlineDownloadResult> StartDownload()
		{
			return StartOnlineProductDownload();
		}

		/// <summary>
		/// Meant to be called repeatedly; does nothing while an online call runs or until
		/// _checkFrequency has passed since the last pass, and stops early when the installed
		/// version has already caught up with the stored new version.
		/// </summary>
		public void PeriodCheck()
		{
			if (IsActive)
			{
				return;
			}

			if (DateTime.Now - _lastPeriodCheck <= _checkFrequency)
			{
				return;
			}

			_lastPeriodCheck = DateTime.Now;

			if (Install_CheckCurrentState())
			{
				return;
			}

			// The crash flag is cleared as it is read, so one crash forces only one check.
			var blnCheckAfterCrash = System_AppCrashed();

			var blnEnableUpdate = _facilitiesService.AppSettings.GetValue<bool>("Application/Updates/Enabled", true);

			if (blnEnableUpdate || _autoDownload || blnCheckAfterCrash)
			{
				// Days between online checks, clamped to 1..30 and written back; a stored 0
				// becomes 1 and 45 becomes 30.
				var intCheckPeriod = _facilitiesService.AppSettings.GetValue<int>("Application/Updates/CheckPeriod", 7);

				intCheckPeriod = Clean_CheckGap(intCheckPeriod);

				var tmCheckGap = TimeSpan.FromDays(intCheckPeriod);

				// A crash on the last run bypasses the check gap.
				if (DateTime.Now - _currentState.LastCheck > tmCheckGap || blnCheckAfterCrash)
				{
					StartOnlineVersionCheck(_autoDownload);
					// LastCheck is stamped when the check starts, not when it ends, so a failing
					// check still waits a full gap before the next one.
					_currentState.LastCheck = DateTime.Now;
				}
				else
				{
					AppLog.Output.WriteInformation($"Inside the check window - next check at '{DateTime.Now + tmCheckGap}'", "Online Version Check");
				}

				_facilitiesService.AppSettings.SetValue("Application/Updates/CheckPeriod", intCheckPeriod);
			}
			else
			{
				AppLog.Output.WriteInformation("Check disabled", "Online Version Check");
			}

			State_Save();
		}

		public void ShowUpdate()
		{
			// Backdates the last display by the whole display interval so ShouldShowUpdate treats
			// the interval as already elapsed.
			_currentState.LastDisplay = DateTime.Now - _displayFrequency;
			State_Save();
		}

		public bool ShouldShowUpdate()
		{
			// No prompt once an install on close has been requested.
			if (_installOnClose)
			{
				return false;
			}

			if (DateTime.Now - _currentState.LastDisplay <= _displayFrequency)
			{
				return false;
			}

			return true;
		}

		public bool HaveUpdate()
		{
			if (Install_CheckCurrentState())
			{
				return false;
			}

			var blnEnableUpdate = _facilitiesService.AppSettings.GetValue<bool>("Application/Updates/Enabled", true);
			var blnAutoDownload = _facilitiesService.AppSettings.GetValue<bool>("Application/Updates/Download", true);

			// VersionAvailable counts as an update only when updates are enabled and auto download
			// is off; a downloaded installer counts if either setting is on; every other state
			// reports none.
			switch (_currentState.UpdateState)
			{
				case UpdateState.VersionAvailable:

					return blnEnableUpdate && !blnAutoDownload;

				case UpdateState.InstallDownloaded:

					return blnEnableUpdate || blnAutoDownload;

				default:
					return false;
			}
		}

		public void PauseUpdate()
		{
			// Stamping the display time now suppresses prompts for the next 12 hours.
			_currentState.LastDisplay = DateTime.Now;
			State_Save();
		}

		public void ResetUpdates()
		{
			// Deletes every file matching the current mask, then clears version and error so the
			// next check starts from scratch.
			Install_CleanAllDownloads();
			_currentState.UpdateState = UpdateState.Unknown;
			_currentState.ErrorMessage = string.Empty;
			_currentState.NewVersion = null;
			State_Save();
		}
		#endregion

		#region Private Methods

		void IScopeApplication.InitialiseApplication()
		{
			_appOnlineService = ApplicationInstance.Current.Services.Locate<IAppOnlineInteractiveService>();
			_appEnvironmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
			_facilitiesService = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

			// The folder must be set before State_Load, which reads the state from it.
			_updatePath = _appEnvironmentService.MakeApplicationSubDirectory("New Version");

			if (_appEnvironmentService.InstallMode() != InstallType.Unknown)
			{
				_autoDownload = _facilitiesService.AppSettings.GetValue<bool>("Application/Updates/Download", true);
			}

			State_Load();

			_testMode = _facilitiesService.AppSettings.GetValue<bool>("Application/Updates/Test", false);

			// Test mode makes the first PeriodCheck run, repeats every 5 minutes, and backdates
			// LastCheck by 14 days, which passes any check period shorter than 14 days.
			if (_testMode)
			{
				// Kick off a check at the first opportunity
				_lastPeriodCheck = DateTime.MinValue;
				_checkFrequency = TimeSpan.FromMinutes(5);

				// Let go of current
				_currentState.LastCheck = DateTime.Now - TimeSpan.FromDays(14);
				_currentState.LastDisplay = DateTime.Now - _displayFrequency;
			}

			State_Save();
		}

		void IScopeApplication.StartApplication()
		{
		}

		void IScopeApplication.CloseApplication(Exception expError)
		{
			// Assigning null cancels any running check or download.
			TrackerCheck = null;
			TrackerDownload = null;

			// Installs only when an install on close was requested and a download has finished.
			if (_installOnClose && _currentState.UpdateState == UpdateState.InstallDownloaded)
			{
				Install_Start();
			}

			State_Save();
		}

		#endregion

		#region State Methods

		/// <summary>
		/// Returns the running check if there is one, and null while a download runs, so a check
		/// never overlaps a download.
		/// </summary>
		private ITracker<VersionResponse> StartOnlineVersionCheck(bool startDownload)
		{
			if (TrackerCheck != null)
			{
				return TrackerCheck;
			}

			if (IsActive)
			{
				return null;
			}

			var blnUseFuture = _facilitiesService.AppSettings.GetValue<bool>("Application/Updates/UseFuture", false);

			// The completion callback goes through ProcessOnlineVersion, which queues the result
			// handling on the WPF dispatcher.
			TrackerCheck = _appOnlineService.StartVersionCheck(
				blnUseFuture,
				delegate (ITracker<VersionResponse> tracker)
				{
					ProcessOnlineVersion(tracker, startDownload);
				});

			_currentState.UpdateState = UpdateState.VersionChecking;
			State_Save();

			return TrackerCheck;
		}

		private delegate void Delegate_ProcessOnlineVersion(ITracker<VersionResponse> tracker, bool startDownload);

		private void ProcessOnlineVersion(ITracker<VersionResponse> tracker, bool startDownload)
		{
			Delegate_ProcessOnlineVersion ddVersion = Sync_ProcessOnlineVersion;
			// Queued with BeginInvoke, so handling runs later on the UI thread; without a current
			// Application nothing runs and the state stays VersionChecking.
			Application.Current?.Dispatcher.BeginInvoke(ddVersion, tracker, startDownload);
		}

		private void Sync_ProcessOnlineVersion(ITracker<VersionResponse> tracker, bool startDownload)
		{
			// Cleared directly, not through TrackerCheck, so the completed tracker is not
			// cancelled and IsActive is already false when a follow-up download is started below.
			_trackerCheck = null;

			try
			{
				// Any other status code is recorded as an online error.
				if (tracker.Result.StatusCode == "SUCESS")
				{
					// Throws if the product version is not a valid version string; the catch below
					// then records an online error.
					var localVersion = new Version(_appEnvironmentService.ProductVersion);
					// Whether to start a download; cleared when the matching installer is already
					// on disk.
					var newVersion = startDownload;

					var updateState = UpdateState.VersionUpToDate;

					// An unparsable LatestVersion leaves NewVersion as it was loaded from state,
					// and the comparison below uses that value.
					if (Version.TryParse(tracker.Result.LatestVersion, out var onlineVersion))
					{
						onlineVersion = System_TestVersion(onlineVersion, localVersion);

						if (onlineVersion == _currentState.NewVersion)
						{
							if (File.Exists(Install_GetLatestFile()))
							{
								updateState = UpdateState.InstallDownloaded;
								newVersion = false;
							}
						}
						else
						{
							Install_CleanAllDownloads();
						}

						_currentState.NewVersion = onlineVersion;
					}

					if (_currentState.NewVersion > localVersion && updateState != UpdateState.InstallDownloaded)
					{
						updateState = UpdateState.VersionAvailable;

						if (newVersion)
						{
							if (StartOnlineProductDownload() != null)
							{
								updateState = UpdateState.InstallDownloading;
							}
						}
					}

					_currentState.UpdateState = updateState;
				}
				else
				{
					_currentState.UpdateState = UpdateState.OnlineError;
				}
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Unable to check version", "Online Version Check", ex);
				_currentState.UpdateState = UpdateState.OnlineError;
			}

			State_Save();
		}

		/// <summary>
		/// Mirrors StartOnlineVersionCheck: returns a running download, or null while a check runs;
		/// it passes the same marker string that is later counted in the downloaded file.
		/// </summary>
		private ITracker<AsyncOnlineDownloadResult> StartOnlineProductDownload()
		{
			if (TrackerDownload != null)
			{
				return TrackerDownload;
			}

			if (IsActive)
			{
				return null;
			}

			var blnUseFuture = _facilitiesService.AppSettings.GetValue<bool>("Application/Updates/UseFuture", false);

			TrackerDownload = _appOnlineService.StartProductDownload(
				blnUseFuture,
				_updatePath,
				ProcessProductDownload,
				"#VALMEMEX:EM#");

			_currentState.UpdateState = UpdateState.InstallDownloading;
			State_Save();

			return TrackerDownload;
		}

		private delegate void Delegate_ProcessProductDownload(ITracker<AsyncOnlineDownloadResult> tracker);

		private void ProcessProductDownload(ITracker<AsyncOnlineDownloadResult> tracker)
		{
			Delegate_ProcessProductDownload ddDownload = Sync_ProcessProductDownload;
			Application.Current?.Dispatcher.BeginInvoke(ddDownload, tracker);
		}

		private void Sync_ProcessProductDownload(ITracker<AsyncOnlineDownloadResult> tracker)
		{
			// Cleared directly so the finished tracker is not cancelled.
			_trackerDownload = null;

			try
			{
				if (tracker.IsSucessful())
				{
					var adrDownload = tracker.Result;

					// A successful tracker with no result leaves the state at InstallDownloading.
					if (adrDownload != null)
					{
						// Three or fewer occurrences of the marker accept the file as a good
						// download; more records an online error.
						if (UpdateHelper.FileContainsMarker(adrDownload.FileName, "#VALMEMEX:EM#") <= 3)
						{
							AppLog.Output.WriteInformation($"Downloaded to '{adrDownload.FileName}'", "Download New Version");
							_currentState.UpdateState = UpdateState.InstallDownloaded;
						}
						else
						{
							_currentState.UpdateState = UpdateState.OnlineError;
						}
					}
				}
				else
				{
					_currentState.UpdateState = UpdateState.OnlineError;
				}
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Unable to download", "Download New Version", ex);
				_currentState.UpdateState = UpdateState.OnlineError;
			}

			// Runs whatever the outcome, deleting any file in the folder with more than three
			// markers.
			Install_CleanBadDownloads();
			State_Save();
		}
		#endregion

		#region System Handling

		/// <summary>
		/// Read and clear: the setting is reset to null straight away, so the flag is seen only
		/// once.
		/// </summary>
		private bool System_AppCrashed()
		{
			var blnCrashedLastRun = _facilitiesService.AppSettings.GetValue<bool>("Application/Crashed", false);

			_facilitiesService.AppSettings.SetValue("Application/Crashed", null);

			return blnCrashedLastRun;
		}

		private Version System_TestVersion(Version versionNew, Version versionInstalled)
		{
			if (_testMode)
			{
				return new Version(
					versionInstalled.Major + 1,
					versionInstalled.Minor,
					versionInstalled.Build,
					versionInstalled.Revision);
			}

			return versionNew;
		}

		#endregion

		#region Install Handling

		/// <summary>
		/// True when the installed version has reached the stored new version: the newest download
		/// is moved to the user's Downloads folder, the rest are deleted and the state is reset.
		/// False when no new version is stored or the product version cannot be parsed.
		/// </summary>
		private bool Install_CheckCurrentState()
		{
			if (_currentState.NewVersion == null)
			{
				return false;
			}

			// Delete bad downloads
			if (_currentState.UpdateState == UpdateState.InstallDownloading)
			{
				Install_CleanBadDownloads();
			}

			// Check version is up to date 
			if (Version.TryParse(_appEnvironmentService.ProductVersion, out var currentVersion) && currentVersion >= _currentState.NewVersion)
			{
				Install_MoveNewVersion(true);
				ResetUpdates();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Latest means last in sorted file-name order.
		/// </summary>
		private void Install_MoveNewVersion(bool copyLatest)
		{
			try
			{
				var listFiles = Directory.EnumerateFiles(_updatePath, Install_GetFileMask()).ToList();

				if (listFiles.Count > 0)
				{
					listFiles.Sort();

					if (copyLatest)
					{
						var intLast = listFiles.Count - 1;
						var strFrom = listFiles[intLast];
						var strOpenFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
						var strFile = Path.GetFileName(strFrom);
						var strTo = Path.Combine(strOpenFolder, strFile);

						// If Downloads already holds a file of that name, the newest stays in the
						// list and is deleted with the others.
						if (!File.Exists(strTo))
						{
							File.Move(strFrom, strTo);
							listFiles.RemoveAt(intLast);
							AppLog.Output.WriteInformation($"Moved '{strFrom}' to '{strTo}'", "Clean New Version");
						}
					}

					foreach (var strFile in listFiles)
					{
						File.Delete(strFile);
						AppLog.Output.WriteInformation($"Deleted '{strFile}'", "Clean New Version");
					}
				}
			}
			catch (Exception ex)
			{
				// Any error stops the loop and is only logged.
				AppLog.Output.WriteError("Clean New Version", ex);
			}
		}

		/// <summary>
		/// Deletes every file matching the mask, whatever its content.
		/// </summary>
		private void Install_CleanAllDownloads()
		{
			try
			{
				var listFiles = Directory.EnumerateFiles(_updatePath, Install_GetFileMask()).ToList();

				if (listFiles.Count > 0)
				{
					foreach (var strFile in listFiles)
					{
						File.Delete(strFile);
						AppLog.Output.WriteInformation($"Deleted '{strFile}'", "Clean All Downloads");
					}
				}
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Clean All Downloads", ex);
			}
		}

		/// <summary>
		/// Deletes only files holding the marker more than three times, the same rule that rejects
		/// a download.
		/// </summary>
		private void Install_CleanBadDownloads()
		{
			try
			{
				var listFiles = Directory.EnumerateFiles(_updatePath, Install_GetFileMask()).ToList();

				if (listFiles.Count > 0)
				{
					foreach (var strFile in listFiles)
					{
						if (UpdateHelper.FileContainsMarker(strFile, "#VALMEMEX:EM#") > 3)
						{
							File.Delete(strFile);
							AppLog.Output.WriteInformation($"Deleted '{strFile}'", "Clean Bad Downloads");
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Clean out new version", ex);
			}
		}

		/// <summary>
		/// Starts the installer without waiting for it; does nothing when no downloaded file
		/// exists.
		/// </summary>
		private void Install_Start()
		{
			ProcessStartInfo psiStart = null;

			var strCheckPath = _appEnvironmentService.ExePath;
			var fileNew = string.Empty;

			fileNew = Install_GetLatestFile();

			if (!File.Exists(fileNew))
			{
				return;
			}

			// An installed copy runs the downloaded setup with silent command-line switches.
			if (_appEnvironmentService.IsInstalled())
			{
				psiStart = new ProcessStartInfo
				{
					FileName = fileNew,
					Arguments = "/SP- /SILENT /NOCANCEL /NORESTART"
				};
			}
			else
			{
				// A copy that is not installed unpacks the zip over the executable's folder
				// through PowerShell and the Shell COM object; single quotes are doubled so the
				// paths stay valid inside PowerShell single-quoted strings.
				var strCurrentPath = Path.GetDirectoryName(strCheckPath);
				var strQuotedCurrent = (strCurrentPath ?? string.Empty).Replace("'", "''");
				var strQuotedNew = fileNew.Replace("'", "''");

				psiStart = new ProcessStartInfo
				{
					FileName = "powershell.exe",
					Arguments = "-nologo -noprofile -command " +
							$"\"& {{ $shell = New-Object -COM Shell.Application; " +
							$"$target = $shell.NameSpace('{strQuotedCurrent}'); " +
							$"$zip = $shell.NameSpace('{strQuotedNew}'); " +
							$"$target.CopyHere($zip.Items(), 16); }}\""
				};
			}

			try
			{
				Process.Start(psiStart);
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError($"Cannot start '{psiStart.FileName}'", "Application Updates", ex);
			}
		}

		/// <summary>
		/// Returns the last file in sorted name order, or an empty string when there is none or the
		/// folder cannot be read.
		/// </summary>
		private string Install_GetLatestFile()
		{
			try
			{
				var listFiles = Directory.EnumerateFiles(_updatePath, Install_GetFileMask()).ToList();

				if (listFiles.Count > 0)
				{
					listFiles.Sort();
					return listFiles[listFiles.Count - 1];
				}
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Downloading new version", ex);
			}

			return string.Empty;
		}

		/// <summary>
		/// Installed copies use setup executables, others zip archives; the mask also limits which
		/// files the clean-up methods touch.
		/// </summary>
		private string Install_GetFileMask()
		{
			if (_appEnvironmentService.IsInstalled())
			{
				return "*_setup.exe";
			}

			return "*_install.zip";
		}
		#endregion

		#region State

		private void State_Load()
		{
			_currentState = SharedStateHelper.CheckState_FromFile(_updatePath);
		}

		/// <summary>
		/// Timestamps later than now are reset to DateTime.MinValue before writing, so a clock set
		/// back cannot leave a future LastCheck or LastDisplay that blocks checks or prompts.
		/// </summary>
		private void State_Save()
		{
			if (_currentState == null)
			{
				return;
			}

			_currentState.LastCheck = Clean_LastCheck(_currentState.LastCheck);
			_currentState.LastDisplay = Clean_LastDisplay(_currentState.LastDisplay);

			SharedStateHelper.CheckState_ToFile(_updatePath, _currentState);

			_lastStateChange = DateTime.Now;
		}

		#endregion

		#region Cleaning

		private int Clean_CheckGap(int checkGap)
		{
			checkGap = Math.Max(1, checkGap);
			checkGap = Math.Min(30, checkGap);

			return checkGap;
		}

		private DateTime Clean_LastCheck(DateTime dtLastCheck)
		{
			if (dtLastCheck > DateTime.Now)
			{
				dtLastCheck = DateTime.MinValue;
			}

			return dtLastCheck;
		}

		private DateTime Clean_LastDisplay(DateTime dtLastDisplay)
		{
			if (dtLastDisplay > DateTime.Now)
			{
				dtLastDisplay = DateTime.MinValue;
			}

			return dtLastDisplay;
		}

		#endregion
	}
}
