using System;
using System.IO;

using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Settings;

using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.Boot.Services
{
	/// <summary>
	/// Several common application facilities management handling
	/// </summary>
	/// <remarks>
	/// The primary required setting for this to work correctly is the Application environment data, which must be locatable via the locatable interface
	/// of <see cref="IAppEnvironmentService"/>.
	/// </remarks>
	public class AppFacilitiesService : IAppFacilitiesService, IService, IScopeApplication
	{
		#region Private Variables
		private SettingStore	_ssApplication;
		private SettingStore	_ssUser;
		private Setting			_setApplicationRoot;
		private Setting			_setUserRoot;
		/// <summary>
		/// This is true only when the user and application folders differ. In that case two
		/// separate stores are saved; otherwise the single shared store is saved once, through
		/// _ssApplication.
		/// </summary>
		private bool			_bHaveUserData;
		#endregion

		#region Constructor
		/// <summary>
		/// Initialise the <see cref="AppFacilitiesService"/> class
		/// </summary>
		public AppFacilitiesService()
		{
		}
		#endregion

		#region IScopeApplication Members
		void IScopeApplication.InitialiseApplication()
		{
		}

		void IScopeApplication.StartApplication()
		{
		}

		void IScopeApplication.CloseApplication(Exception expError)
		{
			// Settings are written on close. Stores that were never created are skipped.
			SaveSettings();
		}
		#endregion

		#region IAppFacilitiesService Members
		/// <summary>
		/// The settings common to all users on the same computer.
		/// </summary>
		public Setting AppSettings
		{
			get
			{
				if (_ssApplication == null)
				{
					CreateSettings();
				}
				// CreateSettings fills both stores and both roots together. Reading either
				// property first therefore prepares the other.
				return _setApplicationRoot;
			}
		}

		/// <summary>
		/// The settings unique to the user running the application.
		/// </summary>
		public Setting UserSettings
		{
			get
			{
				if (_ssUser == null)
				{
					CreateSettings();
				}
				return _setUserRoot;
			}
		}

		/// <summary>
		/// Determine if the most recent stored location path still exists for use.
		/// </summary>
		/// <param name="folderPath">The file path we're validating for folder above it existing. It may be empty or null, so we're approriate if so.</param>
		/// <param name="settingPath">The path/location where we will store this folder id for future re-selection.</param>
		/// <param name="specialFolder">The special folder to use if the validation of the above two parameters fail to find a valid location.</param>
		/// <returns><code>folderPath</code> if found to exist, or user wide setting if not, else the folder specified in third parameter.</returns>
		public string CheckLocation(
			string					folderPath,
			string					settingPath,
			Environment.SpecialFolder	specialFolder)
		{
			string	strFolder = Core.IO.Common.FilePathCheck.CheckDirectory(folderPath, string.Empty);
			
			// Do we have any better default?
			if (string.IsNullOrEmpty(strFolder))
			{
				// A missing or invalid folderPath falls back to the remembered folder, and then to
				// the defaults in GetLastLocation.
				strFolder = GetLastLocation(settingPath, specialFolder);
			}
			
			return strFolder;
		}

		/// <summary>
		/// Returns the last selected storage location
		/// </summary>
		/// <param name="settingPath">The path/location where we will store this folder id for future re-selection.</param>
		/// <param name="specialFolder">The special folder to use if the validation of the above two parameters fail to find a valid location.</param>
		/// <returns>The default selected file path for <i>Import</i> operations.</returns>
		public string GetLastLocation(
			string					settingPath,
			Environment.SpecialFolder	specialFolder)
		{
			string	strFolder = UserSettings.GetValue<string>(settingPath, string.Empty);

			// Any unusual settings, use something more meainingful
			strFolder = Core.IO.Common.FilePathCheck.CheckDirectory(strFolder, Environment.GetFolderPath(specialFolder));
			// The remembered folder is tried first, then the given special folder. If
			// CheckDirectory still gives nothing, the user's documents folder is used.
			if (string.IsNullOrEmpty(strFolder))
			{
				strFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}

			return strFolder;
		}

		/// <summary>
		/// Updates the last storage location to the users current selection setting
		/// </summary>
		/// <param name="settingPath">The path/location where we will store this folder id for future re-selection.</param>
		/// <param name="fileName">An absolute file pathname in the last selected folder</param>
		/// <returns><i>True</i> if updated</returns>
		/// <remarks>
		/// Setting directory could be the same value that was used in <see cref="CheckLocation"/>.
		/// </remarks>
		public bool UpdateLastLocation(
			string			settingPath,
			string			fileName)
		{
			// Only the folder part of fileName is stored. A path that does not give a usable
			// folder leaves the setting unchanged.
			string	strFolder = Core.IO.Common.FilePathCheck.CheckDirectory(fileName, string.Empty);

			if (string.IsNullOrEmpty(strFolder) == false)
			{
				// Valid folder, so update our settings
				UserSettings.SetValue(settingPath, strFolder);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Saves all our user and application settings to the relevant data storage location.
		/// </summary>
		/// <remarks>
		/// This method is tollerant of being called when not required, so it's safe to call whenever.
		/// </remarks>
		public void SaveSettings()
		{
			if (_ssApplication != null)
			{
				try
				{
					_ssApplication.Save();
				}
				catch (Exception ex)
				{
					// Cater for possible thread concurrency access - but we also assume this operation basically never errors.
					AppLog.Output.WriteError("Saving application settings", "Execution Context", ex);
				}
			}

			// When the folders are the same, _ssUser is the same object as _ssApplication. This
			// test stops that one store from being saved twice.
			if (_bHaveUserData == true && _ssUser != null)
			{
				try
				{
					_ssUser.Save();
				}
				catch (Exception ex)
				{
					// Cater for possible thread concurrency access - but we also assume this operation basically never errors.
					AppLog.Output.WriteError("Saving user settings", "Execution Context", ex);
				}
			}
		}

		/// <summary>
		/// Refresh in-memory settings from external data storage location.
		/// </summary>
		public void RefreshSettings()
		{
			if (_ssApplication != null)
			{
				try
				{
					_ssApplication.Refresh();
				}
				catch (Exception ex)
				{
					// Cater for possible thread concurrency access - but we also assume this operation basically never errors.
					AppLog.Output.WriteError("Refreshing application settings", "Execution Context", ex);
				}
			}

			if (_bHaveUserData == true && _ssUser != null)
			{
				try
				{
					_ssUser.Refresh();
				}
				catch (Exception ex)
				{
					// Cater for possible thread concurrency access - but we also assume this operation basically never errors.
					AppLog.Output.WriteError("Refreshing user settings", "Execution Context", ex);
				}
			}
		}
		#endregion

		#region Private Functions
		private void CreateSettings()
		{
			IAppEnvironmentService	appenv = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

			// The paths are compared without regard to case, because Windows paths are not
			// case-sensitive. Both paths come trimmed from AppEnvironmentService, so a trailing
			// separator cannot make equal folders look different.
			_bHaveUserData = (string.Compare(appenv.AppDataPath, appenv.UserDataPath, StringComparison.OrdinalIgnoreCase) != 0);
			_ssApplication = new SettingStore(String.Format("{0}{1}App.{2}.settings", appenv.AppDataPath, Path.DirectorySeparatorChar, appenv.ExeName));
			// Matching "*.imp" files in the application folder are merged into the shared store
			// when it is created.
			_ssApplication.Import(appenv.AppDataPath, "*.imp", false, true);
			if (_bHaveUserData == true)
			{
				_ssUser = new SettingStore(String.Format("{0}{1}User.{2}.settings", appenv.UserDataPath, Path.DirectorySeparatorChar, appenv.ExeName));
				_setApplicationRoot = _ssApplication;
				_setUserRoot = _ssUser;
			}
			else
			{
				//Possible that UserDataLocation is the same as AppData location, save duplication.
				_ssUser = _ssApplication;
				// With only one store, the application and user settings are kept apart under the
				// "Application" and "User" branches, so their keys cannot collide.
				_setApplicationRoot = _ssApplication.AddPath("Application");
				_setUserRoot = _ssApplication.AddPath("User");
			}
		}
		#endregion
	}
}
