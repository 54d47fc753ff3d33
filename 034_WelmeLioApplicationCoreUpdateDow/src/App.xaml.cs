/*
 * Runs as a windowless update helper for another product. All work happens in OnStartup: it reads
 * a mode, a product code and the product's executable path from the command line, takes a
 * per-product named mutex, checks the code against the bundled product list, then registers
 * services and logging. It records progress in a shared state file, marking it Started first and
 * Stopped or Error at the end, while it prompts, checks online for a newer version, downloads,
 * cleans the New Version folder and may launch the installer. The application then shuts itself
 * down, and OnExit stops the services and releases the mutex.
 */
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Macro;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using WelmeLio.ApplicationCore.Boot.Local;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.UpdateDownload.Areas.CheckVersion;
using WelmeLio.ApplicationCore.UpdateDownload.Helper;
using WelmeLio.ApplicationCore.UpdateDownload.Services;
using WelmeLio.ApplicationCore.WPF.Instance;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.LogSinks;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.ProxyManager.Model;
using WelmeLio.Core.WEB.Service;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using WelmeLio.Internal.Descriptor.Collection;
using WelmeLio.Internal.Descriptor.Information;
using WelmeLio.Internal.Descriptor.Interface;

namespace WelmeLio.ApplicationCore.UpdateDownload
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		#region Variables
		/// <summary>
		/// Filled from the first three positional command-line entries. With fewer than three
		/// entries they stay empty, File.Exists on the empty path is false, and startup shuts down.
		/// </summary>
		string _productCode = string.Empty;
		string _productPath = string.Empty;
		string _operationMode = string.Empty;
		/// <summary>
		/// Set from the latest and test options. _latestVersion is passed to every online call, and
		/// _testMode makes found versions look one major version newer.
		/// </summary>
		bool _latestVersion = false;
		bool _testMode = false;

		/// <summary>
		/// Named mutex owned from creation for the whole run, so a second helper for the same
		/// product code sees createdNew false and quits; OnExit closes it.
		/// </summary>
		private Mutex _mutInstance = null;

		private IAppEnvironmentService _appEnvironmentService = null;

		private LogFile _lfAppLog = null;
		#endregion

		#region Constructor
		public App()
			: base()
		{
			// Unhandled dispatcher errors and session end both just shut the helper down; the
			// exception is not marked as handled here.
			this.DispatcherUnhandledException += AppCore_DispatcherUnhandledException;
			this.SessionEnding += WelmeLioApp_SessionEnding;
		}
		#endregion
		#region Properties
		/// <summary>
		/// The first located instance is kept for the rest of the run, so this is read only after
		/// RegisterServices has registered AppEnvironmentServiceDynamic.
		/// </summary>
		public IAppEnvironmentService AppEnvironment
		{
			get { return _appEnvironmentService ?? (_appEnvironmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>()); }
		}
		#endregion
		#region Application Overrides
		protected override void OnLoadCompleted(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnLoadCompleted(e);
		}

		/// <summary>
		/// Does the whole job synchronously before any window is shown, then shuts down. Later
		/// steps can overwrite the UpdateState set by earlier ones, so the final value reflects the
		/// last step that ran.
		/// </summary>
		protected override void OnStartup(StartupEventArgs e)
		{
			UpdateShareStateModel stateInfo = null;
			try
			{
				CommandLineParsed cmdLine = new CommandLineParsed(e.Args);
				bool processCommand = false;
				bool showPromptDialog = false;
				bool doCheck = false;
				bool doInstall = false;
				bool doDownload = false;
				bool checkResult = false;
				string installProgramFile = string.Empty;
				ProcessStartInfo cmdInstall = null;

				// Entries are positional: the mode is lower-cased and the product code
				// upper-cased, so a mode given as Check is handled like check.
				if (cmdLine.Entries.Count >= 3)
				{
					_operationMode = cmdLine.Entries[0].ToLower();
					_productCode = cmdLine.Entries[1].ToUpper();
					_productPath = cmdLine.Entries[2];
				}
				if (File.Exists(_productPath))
				{
					bool createdNew = false;
					// The mutex name derives from the product code alone, so helpers for different
					// products may run side by side but only one runs per product.
					string guid = InstanceSlave.MakeApplicationID("VC-" + _productCode);

					_mutInstance = new Mutex(true, guid, out createdNew);
					if (createdNew)
					{
						ProductInfoCollection productCollection = new ProductInfoCollection();

						productCollection.AddFromContainingAssembly(typeof(ProductInfoLicenseTool));
						// Only codes found in the product list of the assembly containing
						// ProductInfoLicenseTool are processed. An unknown code, a missing
						// executable or an existing instance all lead to shutdown.
						if (productCollection.IndexOf(_productCode) != -1)
						{
							processCommand = true;
						}
					}
				}

				if (!processCommand)
				{
					// Returning inside the try still runs the finally block but skips the
					// state-file write below, so an invalid or duplicate start leaves the shared
					// state untouched.
					Application.Current.Shutdown();
					return;
				}
				// Must run before anything touches AppEnvironment, the licence service or the log
				// file, since those are all set up here.
				RegisterServices(cmdLine);
				LogApplicationParameters();
				Messenger.Enabled = true;

				// The previous state is loaded, reset to Unknown and written straight back as
				// Started, so the file shows a run in progress until the final write.
				stateInfo = SharedStateHelper.CheckState_FromFile();
				stateInfo.UpdateState = UpdateState.Unknown;
				stateInfo.ProcessState = UpdateProcessState.Started;
				SharedStateHelper.CheckState_ToFile(stateInfo);

				_latestVersion = cmdLine.HasOption("latest");
				_testMode = cmdLine.HasOption("test");

				// An unrecognised mode sets none of the three flags; the download and clean
				// options can still act on their own.
				switch (_operationMode)
				{
					case "prompt":
						showPromptDialog = true;
						break;

					case "check":
						doCheck = true;
						break;

					case "install":
						doInstall = true;
						break;
				}
				doDownload = cmdLine.HasOption("download");

				bool cleanNewVersion = cmdLine.HasOption("clean");

				if (showPromptDialog)
				{
					// A cancelled dialog returns null and leaves the state Unknown; HaveInstall
					// overrides the version result with InstallDownloaded.
					DialogCheckVersionModel checkResultPrompt = this.ShowCheckDialog();
					if (checkResultPrompt != null)
					{
						if (checkResultPrompt.HaveNewVersion)
						{
							stateInfo.UpdateState = UpdateState.VersionAvailable;
							stateInfo.NewVersion = checkResultPrompt.NewVersion.ToString();
						}
						else
						{
							stateInfo.UpdateState = UpdateState.VersionUpToDate;
							stateInfo.NewVersion = null;
						}
						if (checkResultPrompt.HaveInstall)
						{
							stateInfo.UpdateState = UpdateState.InstallDownloaded;
						}
					}
				}

				// Skipped in install mode, because cleaning moves the newest installer to the
				// user's Downloads folder and deletes the rest, which would leave nothing to
				// install.
				if (cleanNewVersion && !doInstall)
				{
					// -- Clean out previous download
					this.CleanOutNewVersion(true);
				}

				// Download implies a check, and this result replaces any state set from the prompt
				// dialog.
				if (doCheck | doDownload)
				{
					Version onlineVersion;

					if (this.CheckForNewVersion(out onlineVersion))
					{
						stateInfo.UpdateState = UpdateState.VersionAvailable;
						stateInfo.NewVersion = onlineVersion.ToString();

						checkResult = true;
					}
					else
					{
						stateInfo.UpdateState = UpdateState.VersionUpToDate;
						stateInfo.NewVersion = null;
					}
				}
				// Downloads only when the check found a newer version. The download's return value
				// is not used; the installer lookup below decides the state.
				if (doDownload & checkResult)
				{
					this.DownloadNewVersion();
				}

				// -- Clean out bad downloads
				this.CleanOutBadDownloads();

				// -- Check if file already downloaded
				installProgramFile = GetLatestInstallFile();
				// Any installer left after cleanup marks the state InstallDownloaded, even when
				// the check just reported VersionUpToDate.
				if (File.Exists(installProgramFile))
				{
                    stateInfo.UpdateState = UpdateState.InstallDownloaded;
				}

				// -- Start installer
				if (doInstall)
				{
					if (File.Exists(installProgramFile))
					{
						// An installed product gets the setup executable with silent switches. A
						// portable one has the zip's contents extracted into the product's folder
						// by PowerShell through Shell.Application.
						if (AppEnvironment.IsInstalled())
						{
							cmdInstall = new ProcessStartInfo { FileName = installProgramFile, Arguments = "/SP- /SILENT /NOCANCEL /NORESTART" };
						}
						else
						{
							string toPath = Path.GetDirectoryName(_productPath);

							// Single quotes in both paths are doubled because the paths are
							// embedded in single-quoted PowerShell strings.
							cmdInstall = new ProcessStartInfo
							{
								FileName = "powershell.exe",
								Arguments = "-nologo -noprofile -command \"& { $shell = New-Object -COM Shell.Application; $target = $shell.NameSpace('" + toPath.Replace("'", "''") + "'); $zip = $shell.NameSpace('" + installProgramFile.Replace("'", "''") + "'); $target.CopyHere($zip.Items(), 16); }\""
							};
						}

					}
				}
				if (cmdInstall != null)
				{
					bool blockInstall;
					// Waits up to 10 polls of 250 ms, about 2.5 seconds, for the product to exit.
					// If it is still running, the install is skipped and the state stays
					// InstallDownloaded.
					int count = 10;

					blockInstall = IsProductRunning();
					while (blockInstall && count > 0)
					{
						Thread.Sleep(250);
						blockInstall = IsProductRunning();
						count--;
					}
                    stateInfo.UpdateState = UpdateState.InstallDownloaded;
					if (blockInstall == false)
					{
						AppLog.Output.WriteInformation($"Starting installation of '{installProgramFile}'", "Installation");
                        // SetupStarted is recorded only when Process.Start returns a process
                        // object.
                        if (Process.Start(cmdInstall) != null)
                        {
                            stateInfo.UpdateState = UpdateState.SetupStarted;
							AppLog.Output.WriteInformation($"Started installation of '{installProgramFile}'", "Installation");
						}
					}
					else
					{
						AppLog.Output.WriteInformation($"Installation of '{installProgramFile}' skipped because app running", "Installation");
					}
				}
			}
			catch (Exception ex)
			{
				AppLog.Output.WriteError("Start up", ex);
				// stateInfo is null if the failure happened before the state file was read, so a
				// fresh model carries the error.
				stateInfo = stateInfo ?? new UpdateShareStateModel();
				stateInfo.ProcessState = UpdateProcessState.Error;
				stateInfo.ErrorMessage = ex.Message;
			}
			finally
			{
				stateInfo = stateInfo ?? new UpdateShareStateModel();
				// A run without an exception ends as Stopped with any earlier error message
				// cleared; an Error state is kept as is.
				if (stateInfo.ProcessState != UpdateProcessState.Error)
				{
					stateInfo.ProcessState = UpdateProcessState.Stopped;
					stateInfo.ErrorMessage = null;
				}
			}

			// -- Write back state
			SharedStateHelper.CheckState_ToFile(stateInfo);

			// base.OnStartup runs only after all work is done and shutdown has been requested.
			Application.Current.Shutdown();

			base.OnStartup(e);
		}
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
		}
		protected override void OnDeactivated(EventArgs e)
		{
			base.OnDeactivated(e);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			// Services and the log file are closed before the mutex is released.
			this.UnRegisterServices();

			if (_mutInstance != null)
			{
				_mutInstance.Close();
				_mutInstance = null;
			}
			base.OnExit(e);
		}
		#endregion
		#region Software Error Handling
		void AppCore_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			//Unhandled errors in Application Dispatcher
			Application.Current.Shutdown();
		}
		void WelmeLioApp_SessionEnding(object sender, System.Windows.SessionEndingCancelEventArgs e)
		{
			Application.Current.Shutdown();
		}
		#endregion
		#region Common Functions
		/// <summary>
		/// Writes one Environment log entry with the parsed arguments and the full command line;
		/// licence URLs are added only when a primary licence exists.
		/// </summary>
		protected void LogApplicationParameters()
		{
			IAppLicenseService licenseService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();
			LogMessageBuilder msg;
			License license;

			msg = new LogMessageBuilder("Version Check", "Environment", MessageType.Information);
			msg.WriteLine("Product Code:\t'" + _productCode + "'");
			msg.WriteLine("Product Path:\t'" + _productPath + "'");
			msg.WriteLine("Mode:\t'" + _operationMode + "'");

			license = licenseService.PrimaryLicense;
			if (license != null)
			{
				msg.WriteLine("Product URL:\t'" + license.ProductURL + "'");
				msg.WriteLine("Download URL:\t'" + license.DownloadURL + "'");
			}
			msg.WriteLine("Command Line:\t" + Environment.CommandLine);
			AppLog.Output.Write(msg);
		}
		private DialogCheckVersionModel ShowCheckDialog()
		{
			DialogCheckVersion dialogCheckVersion = new DialogCheckVersion();
			DialogCheckVersionModel viewModel = dialogCheckVersion.ViewModel;

			dialogCheckVersion.Title = "Check Updates for " + this.AppEnvironment.ProductName;
			viewModel.LatestVersion = _latestVersion;
			// Only an accepted dialog returns its view model, and in test mode its versions are
			// first shifted by CheckTestVersion.
			if (dialogCheckVersion.ShowDialog() == true)
			{
				if (_testMode)
				{
					viewModel.AdjustVersion(CheckTestVersion);
				}
				return viewModel;
			}
			return null;
		}
		private bool CheckForNewVersion(out Version verOnline)
		{
			var onlineService = ZoneApplication.Current.Services.Locate<IAppOnlineInteractiveService>();

			// verOnline starts as the installed version, so on a null response or an error the
			// caller gets the current version and false.
			verOnline = new Version(this.AppEnvironment.ProductVersion);
			try
			{
				VersionResponse versionResult;

				versionResult = onlineService.CheckVersion(_latestVersion);
				if (versionResult != null)
				{
					Version verCurrent = new Version(this.AppEnvironment.ProductVersion);
					verOnline = new Version(versionResult.LatestVersion);

					if (_testMode)
					{
						verOnline = CheckTestVersion(verOnline);
					}

					if (verOnline > verCurrent)
					{
						AppLog.Output.WriteInformation($"New Version '{verOnline}' found for '{_productCode}'", "Check New Version");
						return true;
					}
				}
				AppLog.Output.WriteInformation($"'{_productCode}' is up to date", "Check New Version");
            }
			catch (Exception exception)
			{
                AppLog.Output.WriteError("Checking for new version", exception);
			}
			return false;
		}

		private bool DownloadNewVersion()
		{
			var onlineService = ZoneApplication.Current.Services.Locate<IAppOnlineInteractiveService>();

			try
			{
				string folderName = this.AppEnvironment.MakeApplicationSubDirectory("New Version");

				AppLog.Output.WriteInformation($"Downloading '{_productCode}' to '{folderName}'", "Download New Version");

				// The same marker string handed to the download is later checked at the end of the
				// downloaded file.
				var tracker = onlineService.StartProductDownload(_latestVersion, folderName, null, "#RSP:EM#");
				if (tracker != null)
				{
					// Blocks this thread, waiting in 2.5-second slices until the tracker reports
					// completion; there is no overall limit on the wait.
					do
					{
					} while (tracker.WaitComplete(2500) == false);

					if (tracker.IsCompleted() && tracker.IsSucessful())
					{
						var response = tracker.Result;
						if (response != null)
						{
							// Counts as a good download only when the file's last bytes match at
							// most 3 trailing bytes of the marker; CleanOutBadDownloads deletes
							// files scoring above that.
							if (UpdateHelper.FileContainsMarker(response.FileName, "#RSP:EM#") <= 3)
							{
                                AppLog.Output.WriteInformation($"Downloaded '{_productCode}' to '{response.FileName}'", "Download New Version");
								return true;
							}
						}
					}
				}

				AppLog.Output.WriteInformation($"Failed to download '{_productCode}' to '{folderName}'", "Download New Version");
			}
			catch (Exception exception)
			{
                AppLog.Output.WriteError("Downloading new version", exception);
			}
			return false;
		}

		private string GetLatestInstallFile()
		{
			try
			{
				string folderName = this.AppEnvironment.MakeApplicationSubDirectory("New Version");

				// Picks the last name in sorted order, not the newest file date. When nothing
				// matches or the lookup fails it returns an empty string, and File.Exists then
				// reports false.
				var files = Directory.EnumerateFiles(folderName, GetInstallFileMask()).ToList();
				if (files.Count > 0)
				{
					// Sorts into ASC Order
					files.Sort();
					return files[files.Count - 1];
				}
			}
			catch (Exception exception)
			{
                AppLog.Output.WriteError("Downloading new version", exception);
			}
			return string.Empty;
		}

		/// <summary>
		///  Clean up bad installers
		/// </summary>
		private void CleanOutBadDownloads()
		{
			const string TEMPLATE_BAD_DOWNLOADS = "#RSP:EM#";
			const int COUNT_BAD_DOWNLOADS = 3;

			try
			{
				string folderName = this.AppEnvironment.MakeApplicationSubDirectory("New Version");

				// Example: a file ending with the full 8-byte marker scores 8 and is deleted, as
				// is any file no longer than the marker, which also scores 8. A file whose last
				// byte differs scores 0 and stays.
				var files = Directory.EnumerateFiles(folderName, GetInstallFileMask()).ToList();
				if (files.Count > 0)
				{
					foreach (string fileName in files)
					{
						if (UpdateHelper.FileContainsMarker(fileName, TEMPLATE_BAD_DOWNLOADS) > COUNT_BAD_DOWNLOADS)
						{
							File.Delete(fileName);
                            AppLog.Output.WriteInformation($"Deleted '{fileName}'", "Clean Bad Downloads");
						}
					}
				}
			}
			catch (Exception exception)
			{
                AppLog.Output.WriteError("Clean out new version", exception);
			}
		}

		private void CleanOutNewVersion(bool copyLatest)
		{
			try
			{
				string folderName = this.AppEnvironment.MakeApplicationSubDirectory("New Version");

				// The last file in name order is moved to the Downloads folder under the user
				// profile unless a file of that name already exists there. In that case it is
				// deleted along with the rest, leaving no installers in the folder.
				var files = Directory.EnumerateFiles(folderName, GetInstallFileMask()).ToList();
				if (files.Count > 0)
				{
					// Sorts into ASC Order
					files.Sort();
					if (copyLatest)
					{
						int fileIndex = files.Count - 1;
						string sourcePath = files[fileIndex];

						var documentPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
						string installFileName = Path.GetFileName(sourcePath);
						string destPath = Path.Combine(documentPath, installFileName);

						if (File.Exists(destPath) == false)
						{
							File.Move(sourcePath, destPath);
							files.RemoveAt(fileIndex);

                            AppLog.Output.WriteInformation($"Moved '{sourcePath}' to '{destPath}'", "Clean New Version");
						}
					}
					foreach (string fileName in files)
					{
						File.Delete(fileName);
						AppLog.Output.WriteInformation($"Deleted '{fileName}'", "Clean New Version");
					}
				}
			}
			catch (Exception exception)
			{
                AppLog.Output.WriteError("Clean out new version", exception);
			}
		}
		private bool IsProductRunning()
		{
			string pathAssembly = _productPath;
			Process[] processList;

			// Candidates are found by the executable's name without extension and then confirmed
			// by full path, compared case-insensitively, so another program with the same name
			// elsewhere does not block the install.
			processList = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(pathAssembly));
			foreach (var processActive in processList)
			{
				// Processes whose main module cannot be read throw Win32Exception or
				// InvalidOperationException and are skipped.
				try
				{
					if (string.Equals(processActive.MainModule?.FileName, pathAssembly, StringComparison.CurrentCultureIgnoreCase))
					{
						return processActive.HasExited == false;
					}
				}
				catch (Exception exception) when (exception is System.ComponentModel.Win32Exception || exception is System.InvalidOperationException)
				{
				}
			}
			return false;
		}
		private string GetInstallFileMask()
		{
			// The mask matches the installer type the install step expects: a setup executable for
			// an installed product, a zip archive for a portable one.
			if (this.AppEnvironment.IsInstalled())
			{
				return "*_setup.exe";
			}
			return "*_install.zip";
		}
		private Version CheckTestVersion(Version versionSource)
		{
			if (_testMode)
			{
				return new Version(versionSource.Major + 1, versionSource.Minor, versionSource.Build, versionSource.Revision);
			}
			return versionSource;
		}
		#endregion
		#region Internal Services
		/// <summary>
		/// Registers the environment and product services from the parsed arguments, opens the log
		/// file in the user data folder as a log sink, then starts each IScopeApplication service.
		/// The environment service must be registered first, because the log file's path comes from
		/// AppEnvironment.
		/// </summary>
		private void RegisterServices(CommandLineParsed cmdLine)
		{
			ZoneApplication.Current.Services.RegisterService<Core.WEB.Interface.IInternetEnvironmentService, InternetEnvironmentService>();
			ZoneApplication.Current.Services.RegisterService<IAppOnlineInteractiveService, WPF.Services.AppOnlineInteractiveService>();
			ZoneApplication.Current.Services.RegisterService<IAppEnvironmentService, AppEnvironmentServiceDynamic>(new AppEnvironmentServiceDynamic(_productPath));
			ZoneApplication.Current.Services.RegisterService<IAppProductService, AppProductServiceDynamic>(new AppProductServiceDynamic(_productCode, cmdLine));
			ZoneApplication.Current.Services.RegisterService<IAppLicenseService, Boot.Services.AppLicenseService>();

			_lfAppLog = new LogFile(this.AppEnvironment.UserDataPath);
			AppLog.Output.Sinks.Add(new LogFileSink(MessageType.All, AdditionalInfo.TimeStamp, _lfAppLog));

			foreach (var service in ZoneApplication.Current.Services.FetchTypes<IScopeApplication>())
			{
				service.StartApplication();
			}
		}

		private void UnRegisterServices()
		{
			// Undoes RegisterServices in roughly reverse order: closes application-scope services,
			// clears the log sinks, closes the log file and removes the registered services.
			foreach (var service in ZoneApplication.Current.Services.FetchTypes<IScopeApplication>())
			{
				service.CloseApplication(null);
			}
			AppLog.Output.Sinks.Clear(true);
			if (_lfAppLog != null)
			{
				_lfAppLog.Close();
				_lfAppLog = null;
			}

			ZoneApplication.Current.Services.Remove<IAppEnvironmentService>();
			ZoneApplication.Current.Services.Remove<IAppLicenseService>();
			ZoneApplication.Current.Services.Remove<IAppOnlineService>();
			ZoneApplication.Current.Services.Remove<IAppProductService>();
		}
		#endregion
	}
}
