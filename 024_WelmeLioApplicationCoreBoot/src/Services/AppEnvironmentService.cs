using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Interface;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.ProxyManager.Model;
using WelmeLio.Core.WEB.Interface;

using WelmeLio.ApplicationCore.Boot.Macro;
using WelmeLio.ApplicationCore.Boot.Constant;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Local;

using WelmeLio.ApplicationCore.Boot.Product.Location;

using WelmeLio.ApplicationCore.Boot.Tasks;

namespace WelmeLio.ApplicationCore.Boot.Services
{
	/// <summary>
	/// Access application execution information
	/// </summary>
	public class AppEnvironmentService : IAppEnvironmentService, IService, IAppMIMEService, IScopeApplication
	{
		#region Private Variables
		/// <summary>
		/// Built on first read of CommandLine, so the arguments are parsed once and the same object
		/// is returned after that.
		/// </summary>
		private CommandLineParsed		_clpCmdLine;
		private readonly string			_strExeName;
		private readonly string			_strExePath;
		private readonly string			_strExeDirectory;
		private string					_strAppDataPath;
		private string					_strUserDataPath;
		private string					_strTempDataPath;
		private string					_strVerCompanyName;
		private string					_strVerProductName;
		private string					_strVerProductVersion;
		private Locale					_onlineLocale;
		private bool?					_isInstalled;
		private bool?					_isInstalledSystem;
		private InstallType				_installMode;
		private MIMETypeFileMap			_mimeTypeFileMap;
		private IInternetEnvironmentService	_internetEnvironmentService;

		/// <summary>
		/// Constant name, containing the location for the temporary folder structures, within <see cref="UserDataPath"/>.
		/// </summary>
		protected const string TEMP_DATA_FOLDER = "_Working";

		/// <summary>
		/// Both separator forms are trimmed from the end of each root path, so "C:\Data\" and
		/// "C:/Data/" both become "C:\Data". Sub-paths are then built by adding exactly one
		/// separator.
		/// </summary>
		private readonly char[]	_acDirChars = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
		#endregion

		#region Constructor
		/// <summary>
		/// Initialise the <see cref="AppEnvironmentService"/> class
		/// </summary>
		protected AppEnvironmentService()
		{
			// The entry assembly is the program that started the process. In a host with no
			// managed entry point this can be null, and construction would then throw.
			_strExePath = Assembly.GetEntryAssembly().Location;
			_strExeName = Path.GetFileNameWithoutExtension(_strExePath);
			_strExeDirectory = Path.GetDirectoryName(_strExePath);

			// Migrate the company name for all PCs that already have it set.
			// It will auto-migrate when used.
			SystemMaintainanceMacros.MigrateCompanyName(this);
		}

		/// <summary>
		/// Initialise the <see cref="AppEnvironmentService"/> class for another executable than the running one
		/// </summary>
		protected AppEnvironmentService(string strExePath)
		{
			_strExePath = strExePath;
			_strExeName = Path.GetFileNameWithoutExtension(_strExePath);
			_strExeDirectory = Path.GetDirectoryName(_strExePath);

			SystemMaintainanceMacros.MigrateCompanyName(this);
		}
		#endregion

		#region IScopeApplication Members
		void IScopeApplication.InitialiseApplication()
		{
		}

		void IScopeApplication.StartApplication()
		{
			// TryLocate is used because the internet service is optional. When it is absent,
			// ProxyConfig returns null and RefreshSettings does nothing.
			_internetEnvironmentService = ZoneApplication.Current.Services.TryLocate<IInternetEnvironmentService>();

			RefreshSettings();
		}

		/// <summary>
		/// Removes the temporary tree on close, as TempDataPath promises. The path is only set once
		/// TempDataPath has been read; while it is still null, Directory.Exists returns false.
		/// Files still locked cause the delete to throw, and that failure is swallowed so shutdown
		/// goes on.
		/// </summary>
		void IScopeApplication.CloseApplication(Exception expError)
		{
			try
			{
				if (Directory.Exists(_strTempDataPath) == true)
				{
					Directory.Delete(_strTempDataPath, true);
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region IExecutionAssembly Members
		/// <summary>
		/// The command line when the application started.
		/// </summary>
		public CommandLineParsed CommandLine
		{
			get
			{
				if (_clpCmdLine == null)
				{
					_clpCmdLine = new CommandLineParsed(Environment.GetCommandLineArgs());
				}
				return _clpCmdLine;
			}
		}

		/// <summary>
		/// Path to the Executed Application, including file name and extension.
		/// </summary>
		public virtual string ExePath
		{
			get
			{
				return _strExePath;
			}
		} //ExePath

		/// <summary>
		/// Gets a <see cref="String"/> containing the name of the executable.
		/// </summary>
		public virtual string ExeName
		{
			get
			{
				return _strExeName;
			}
		} //ExeName

		/// <summary>
		/// Gets a <see cref="String"/> containing the directory path that holds the executed application.
		/// </summary>
		public virtual string ExeDirectory
		{
			get
			{
				return _strExeDirectory;
			}
		} //ExeDirectory

		/// <summary>
		/// Gets a <see cref="Int32"/> containing whether the application is 32 or 64 bit.
		/// </summary>
		public int Architecture
		{
			get
			{
				// IntPtr is 4 bytes in a 32-bit process and 8 bytes in a 64-bit one. This reports
				// the process, not the operating system.
				if (IntPtr.Size != 4)
				{
					return 64;
				}
				else
				{
					return 32;
				}
			}
		} //Architecture
		#endregion

		#region IAppEnvironmentService Members
		/// <summary>
		/// Gets the root folder where the application is allowed to store its data.
		/// </summary>
		/// <remarks>
		/// It is envisialged that this value stored in a Roaming configuration should the application be installed on a workstation, requiring a user profile and is a
		/// shared application.
		/// </remarks>
		public string AppDataPath
		{
			get
			{
				if (_strAppDataPath == null)
				{
					// The path is trimmed before it is cached, so "C:\App\" is stored as "C:\App".
					// This must happen before CreateDirectory so the cached path and the folder
					// that exists are the same.
					_strAppDataPath = InitialiseAppDataPath().TrimEnd(_acDirChars);
					Directory.CreateDirectory(_strAppDataPath);
				}
				return _strAppDataPath;
			}
		}

		/// <summary>
		/// Gets the root folder for the users storage of data and settings.
		/// </summary>
		/// <remarks>
		/// It is envisialged that this value stored in a Local configuration should the application be installed on a workstation, requiring a user profile.
		/// </remarks>
		public string UserDataPath
		{
			get
			{
				if (_strUserDataPath == null)
				{
					// Same trim-then-create step as AppDataPath. With the default overrides this
					// returns the same folder as AppDataPath, and AppFacilitiesService relies on
					// that match to keep both settings in one store.
					_strUserDataPath = InitialiseUserDataPath().TrimEnd(_acDirChars);
					Directory.CreateDirectory(_strUserDataPath);
				}
				return _strUserDataPath;
			}
		}

		/// <summary>
		/// Gets the root folder where the application should store its temporary data.
		/// </summary>
		/// <remarks>
		/// This area is not guaranteed to be empty, but sub folders should be ready.
		/// On close down, all information within and including this folder will be removed.
		/// </remarks>
		public string TempDataPath
		{
			get
			{
				if (_strTempDataPath == null)
				{
					// By default this calls UserDataPath, so the user folder is created first. The
					// temp folder is marked hidden every time it is first resolved, even when it
					// already exists.
					_strTempDataPath = InitialiseTempDataPath().TrimEnd(_acDirChars);
					Directory.CreateDirectory(_strTempDataPath).Attributes |= FileAttributes.Hidden;
				}
				return _strTempDataPath;
			}
		}

		/// <summary>
		/// Gets the company name holding the software.
		/// </summary>
		/// <remarks>This is generally read from the AssemblyInfo.cs and maintained during the software building process.</remarks>
		public string CompanyName
		{
			get
			{
				if (_strVerCompanyName == null)
				{
					UpdateVersionData();
				}
				return _strVerCompanyName;
			}
		}

		/// <summary>
		/// Gets the application name.
		/// </summary>
		/// <remarks>This is generally read from the AssemblyInfo.cs and maintained during the software building process.</remarks>
		public string ProductName
		{
			get
			{
				if (_strVerProductName == null)
				{
					UpdateVersionData();
				}
				return _strVerProductName;
			}
		}

		/// <summary>
		/// Gets the application version.
		/// </summary>
		/// <remarks>This is generally read from the AssemblyInfo.cs and maintained during the software building process.</remarks>
		public string ProductVersion
		{
			get
			{
				if (_strVerProductVersion == null)
				{
					UpdateVersionData();
				}
				return _strVerProductVersion;
			}
		}

		/// <summary>
		/// Gets a <see cref="Locale"/> for current location.
		/// </summary>
		public Locale OnlineLocale
		{
			get
			{
				if (_onlineLocale == null)
				{
					_onlineLocale = FetchLocale();
				}
				return _onlineLocale;
			}
		}

		/// <summary>
		/// Proxy server configuration.
		/// </summary>
		public ProxyConfig ProxyConfig
		{
			get
			{
				return _internetEnvironmentService?.ProxyConfig;
			}
		}

		/// <summary>
		/// A list of <see cref="MIMETypeFile"/> applicable to documents and appropriable for the selected application.
		/// </summary>
		public MIMETypeFileMap MimeTypes
		{
			get
			{
				if (_mimeTypeFileMap == null)
				{
					_mimeTypeFileMap = new MIMETypeFileMap();
				}
				return _mimeTypeFileMap;
			}
		}

		/// <summary>
		/// Removes unwanted characters from a name, worthy of being a folder name.
		/// </summary>
		/// <returns>A <see cref="string"/> containing the cleaned name.</returns>
		/// <remarks>This uses a regular expression to remove common punctuation and other symbolic characters.</remarks>
		protected string CleanNameForPath(
			string strName)
		{
			// The class A-z covers the ASCII codes from 'A' to 'z', so the six symbols between 'Z'
			// and 'a' are kept as well. All other characters are removed, for example "Acme, Inc."
			// becomes "Acme Inc". An empty result would leave a bare separator in built paths.
			return Regex.Replace(strName, "[^A-za-z0-9 ]", String.Empty);
		} //CleanNameForPath

		/// <summary>
		/// Generates a folder path name for use in upper-level folders.
		/// </summary>
		/// <returns>A <see cref="string"/> containing the desired folder path name.</returns>
		/// <remarks>
		/// Returning path MUST NOT have a trailing directory character, but make <b>sure</b> its cleaned for path building.
		/// </remarks>
		public string GetCompanyPathName()
		{
			string	strCompanyName = CleanNameForPath(CompanyName);

			// Handle typical company types in names, for folder use
			if (strCompanyName.EndsWith(" inc", StringComparison.OrdinalIgnoreCase) == true)
			{
				// Strips a trailing " inc" in any case, so "Acme Inc" becomes "Acme". This only
				// works after cleaning has removed the full stop from "Inc.".
				strCompanyName = strCompanyName.Remove(strCompanyName.Length - " inc".Length);
			}

			return strCompanyName;
		} //GetCompanyPathName

		/// <summary>
		/// The root user folder name, with the company name appended
		/// </summary>
		/// <remarks>
		/// <para>eg
		///		<code>
		/// 	C:\Users\username\AppData\Roaming\CompanyName
		/// 	</code>
		///	</para>
		/// <para>Returning path does not have a trailing directory character, but make <b>sure</b> its cleaned for path building.</para>
		/// </remarks>
		public string GetCompanyUserRoot()
		{
			string	strCompanyPath = GetCompanyPathName();

			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + strCompanyPath;
		}

		/// <summary>
		/// The root common application data folder name, with the company name appended
		/// </summary>
		/// <remarks>
		/// <para>eg
		///		<code>
		/// 	C:\ProgramData\CompanyName
		/// 	</code>
		///	</para>
		/// <para>Returning path does not have a trailing directory character, but make <b>sure</b> its cleaned for path building.</para>
		/// </remarks>
		public string GetCompanyApplicationRoot()
		{
			string	strCompanyPath = GetCompanyPathName();

			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + strCompanyPath;
		}

		/// <summary>
		/// The folder path name relative to the execution application folder.
		/// </summary>
		/// <param name="strDirName">A <see cref="string"/> containing the sub-folder to select.</param>
		/// <returns>A <see cref="string"/> containing the desired folder path name.</returns>
		/// <remarks>This method does not create the desired sub-folder, and only provides the available path name.</remarks>
		public string GetExeSubDirectory(
			string	strDirName)
		{
			return ExeDirectory + Path.DirectorySeparatorChar + CleanNameForPath(strDirName);
		} //GetExeSubDirectory

		/// <summary>
		/// The folder path name relative to <see cref="UserDataPath"/> folder.
		/// </summary>
		/// <param name="strDirName">A <see cref="string"/> containing the sub-folder to select.</param>
		/// <returns>A <see cref="string"/> containing the desired folder path name.</returns>
		/// <remarks>
		/// This method will create the directory within the applications user root folder, as it is expected that this will be used for output of logs and other similar
		/// user sourced information.
		/// </remarks>
		public string MakeUserSubDirectory(
			string	strDirName)
		{
			string	strDir = UserDataPath + Path.DirectorySeparatorChar + CleanNameForPath(strDirName);

			Directory.CreateDirectory(strDir);
			return strDir;
		} //MakeUserSubDirectory

		/// <summary>
		/// Forms a full path, ready for file output, within caller sub folder and using standard time naming.
		/// </summary>
		/// <param name="strDirName">
		/// Name of the calling sub folder name to house the output file.
		/// </param>
		/// <param name="strFileName">
		/// Name of the file, including what should be an appropriate extension, but using no directory separator characters.
		/// </param>
		/// <returns>
		/// The completed path and file name.
		/// </returns>
		public string MakeUserLogName(
			string	strDirName,
			string	strFileName)
		{
			string	strDir = MakeUserSubDirectory(strDirName);

			// The time prefix sorts log files by creation time. Two calls within the same
			// millisecond with the same file name produce the same path.
			return strDir + Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff-") + strFileName;
		}

		/// <summary>
		/// The folder path name relative to <see cref="AppDataPath"/> folder.
		/// </summary>
		/// <param name="strDirName">A <see cref="string"/> containing the sub-folder to select.</param>
		/// <returns>A <see cref="string"/> containing the desired folder path name.</returns>
		/// <remarks>This method will create the directory.</remarks>
		public string MakeApplicationSubDirectory(
			string	strDirName)
		{
			string	strDir = AppDataPath + Path.DirectorySeparatorChar + CleanNameForPath(strDirName);

			Directory.CreateDirectory(strDir);
			return strDir;
		} //MakeApplicationSubDirectory

		/// <summary>
		/// The folder path name relative to <see cref="TempDataPath"/> folder.
		/// </summary>
		/// <param name="strDirName">A <see cref="string"/> containing the sub-folder to select.</param>
		/// <returns>A <see cref="string"/> containing the desired folder path name.</returns>
		/// <remarks>This method will create the directory.</remarks>
		public string MakeApplicationTempDirectory(
			string	strDirName)
		{
			string	strDir = TempDataPath + Path.DirectorySeparatorChar + CleanNameForPath(strDirName);

			Directory.CreateDirectory(strDir);
			return strDir;
		} //MakeApplicationTempDirectory

		/// <summary>
		/// Is the execution folder inside a Windows installed enviroment or a Portable folder.
		/// </summary>
		/// <returns>True if within an Install folder.</returns>
		public bool IsInstalled()
		{
			if (_isInstalled.HasValue == false)
			{
				// For install decision, just look for any "unins000.exe" file in the exe start-up folder.
				string[]   astrFiles = Directory.GetFiles(ExeDirectory, "unins*.exe");

				_isInstalled = (astrFiles.Length > 0);
			}
			return _isInstalled.Value;
		} //IsInstalled

		/// <summary>
		/// Installed within and system wide where another administrator may update, or will/could be updated by updaterTool.
		/// </summary>
		/// <returns>
		/// True if we are an <i>Installed</i> copy, ie, not running the product from a simple <i>Portable</i> copy installation.
		/// </returns>
		public bool IsInstalledSystem()
		{
			if (_isInstalledSystem.HasValue == false)
			{
				InstallType	itInstall = InstallMode();

				_isInstalledSystem = (itInstall == InstallType.System) || (itInstall == InstallType.Managed);
			}
			return _isInstalledSystem.Value;
		} //IsInstalledSystem

		/// <summary>
		/// Returns an <see cref="InstallType"/> type describing where and how the current application has been installed
		/// </summary>
		/// <returns>The <see cref="InstallType"/> mode being used for the executed application</returns>
		public InstallType InstallMode()
		{
			// Unitialised means not yet computed. The result is cached after the first call.
			if (_installMode == InstallType.Unknown)
			{
				string	strExeDirectory	= ExeDirectory;

				if (IsInstalled() == true)
				{
					// The file is only read for installed copies. A portable copy ignores it.
					string	strInstallFile = strExeDirectory + Path.DirectorySeparatorChar + "InstallMode.txt";

					// User is the default. A missing file, an empty file or any text other than
					// the three names leaves it as User. The text is trimmed and upper-cased
					// before it is compared whole.
					_installMode = InstallType.User;
					if (File.Exists(strInstallFile) == true)
					{
						// User defined an explicit install mode
						string strMode = File.ReadAllText(strInstallFile).Trim();

						if (String.IsNullOrEmpty(strMode) == false)
						{
							switch (strMode.ToUpper())
							{
								case "MANAGED":
									_installMode = InstallType.Managed;
									break;

								case "SYSTEM":
									_installMode = InstallType.System;
									break;

								case "USER":
									_installMode = InstallType.User;
									break;
							}
						}
					}
				}
				else
				{
					_installMode = InstallType.Portable;
				}

				// This runs after the file check and overrides it. Any copy under Program Files,
				// even a portable one or one marked USER or MANAGED, becomes System. The prefix
				// test also matches sibling folders whose names start with the same text.
				if (strExeDirectory.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringComparison.CurrentCultureIgnoreCase) == true
					|| strExeDirectory.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringComparison.CurrentCultureIgnoreCase) == true)
				{
					// Ultra-paranoid ... the executable folder was registered as the installed system target folder so overwrite the fact that we're in installed mode with the fact we're in system mode.
					// After all, some user may have placed their Portable copy inside the ProgramFiles directory when running a Portable install.
					_installMode = InstallType.System;
				}
			}
			return _installMode;
		} //InstallMode

		/// <summary>
		/// Tell that memory cleanup task to start.
		/// </summary>
		public void StartMemoryCleanup()
		{
			Messenger.Start<ReduceUsedMemory>();
		}

		/// <summary>
		/// Reloads the available execution location settings and online details.
		/// </summary>
		public void RefreshSettings()
		{
			if (_internetEnvironmentService != null)
			{
				// Locate is used here rather than TryLocate, so a missing product service would
				// fail here. It is only reached when the internet service exists.
				IAppProductService	appdefs = ZoneApplication.Current.Services.Locate<IAppProductService>();

				_internetEnvironmentService.ProxyConfig = appdefs.LoadProxySettings();
			}
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Craetes the path string for <see cref="AppDataPath"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> containing the desired folder path with no separator at the end.</returns>
		protected virtual string InitialiseAppDataPath()
		{
			// By default, the application path name is equal to the executable directory - so long as that can be checked
			return ExeDirectory;
		}

		/// <summary>
		/// Craetes the path string for <see cref="UserDataPath"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> containing the desired folder path with no separator at the end.</returns>
		protected virtual string InitialiseUserDataPath()
		{
			// By default, the user path name is equal to the executable directory - BUT THIS SHOULD BE OVERRIDDEN BY AN INHERITING CLASS !!!
			return ExeDirectory;
		}

		/// <summary>
		/// Formulate the path string for <see cref="TempDataPath"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> containing the desired folder path with no separator at the end.</returns>
		/// <remarks>This is the routine that should be best revised for use with any class inheriting from this class.</remarks>
		protected virtual string InitialiseTempDataPath()
		{
			// The result is "<UserDataPath>\_Working". Because CloseApplication deletes this
			// folder, an override must never point it at a folder that holds lasting data.
			return UserDataPath + Path.DirectorySeparatorChar + TEMP_DATA_FOLDER;
		}

		/// <summary>
		/// Reads the current executable for it's meta version information.
		/// </summary>
		private void UpdateVersionData()
		{
			FileVersionInfo	fvi = FileVersionInfo.GetVersionInfo(_strExePath);

			// The FileVersionInfo string fields are empty rather than null when there is no
			// version resource. Each field falls back on its own when it is empty.
			if (fvi.CompanyName.Length > 0)
			{
				_strVerCompanyName = fvi.CompanyName;
			}
			else
			{
				_strVerCompanyName = "Unknown";
			}

			if (fvi.ProductName.Length > 0)
			{
				_strVerProductName = fvi.ProductName;
			}
			else
			{
				_strVerProductName = Path.GetFileNameWithoutExtension(_strExePath);
			}

			if (fvi.ProductVersion.Length > 0)
			{
				_strVerProductVersion = fvi.ProductVersion;
			}
			else
			{
				_strVerProductVersion = "0.0.0.0";
			}
		}

		/// <summary>
		/// Only a SignedValid locale file is accepted. Any other status deletes the file so that a
		/// later write can replace it. Any error, including a failed delete, gives Locale.Empty.
		/// The result is cached by OnlineLocale, so a replaced file is not read until a new
		/// instance is created.
		/// </summary>
		private Locale FetchLocale()
		{
			try
			{
				string	strLocaleFile = AppDataPath + Path.DirectorySeparatorChar + "WelmeLio.locale";
				Locale	locale = Locale.FromFile(strLocaleFile);

				if (locale != null)
				{
					if (locale.Status == Product.Location.Constants.LocaleStatus.SignedValid)
					{
						// A "valid" locale is required - all valid ones are both 'captured and signed'
						return locale;
					}

					// Delete the locale so that it can be replaced
					File.Delete(strLocaleFile);
				}
			}
			catch
			{
			}

			return Locale.Empty;
		}
		#endregion
	}
}
