using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.ApplicationCore.Boot.Constant;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.Boot.Model
	{
	/// <summary>
	/// Collects process, version and environment details. All path and install properties return
	/// null when no environment service is registered.
	/// </summary>
	public class MachineInformation 
		{
		private readonly Process							_procInfo;
		private readonly VersionInformation				_versionInformation;
		private readonly IAppEnvironmentService			_appEnvironment;

		public MachineInformation () 
			{
			_versionInformation = new VersionInformation();
			_procInfo = Process.GetCurrentProcess();
			// The environment service is looked up once here; later changes to the registry are
			// not seen.
			_appEnvironment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
			}

		public VersionInformation VersionInformation 
			{
			get
				{
				return _versionInformation;
				}
			}

		public Process	Process 
			{
			get
				{
				return _procInfo;
				}
			}

		public IAppEnvironmentService AppEnvironment
			{
			get
				{
				return _appEnvironment;
				}
			}
		/// <summary>
		/// Application Name
		/// </summary>
		public string Name 
			{
			get
				{
				return _versionInformation.AssemblyTitle;
				}
			}

		/// <summary>
		/// Extended Version number
		/// </summary>
		public string Version 
			{
			get
				{
				return _versionInformation.Version;
				}
			}

		/// <summary>
		/// Product Name
		/// </summary>
		public string Product 
			{
			get
				{
				return _versionInformation.AssemblyProduct;
				}
			}

		/// <summary>
		/// Description of Program
		/// </summary>
		public string Description 
			{
			get
				{
				return _versionInformation.AssemblyDescription;
				}
			}

		/// <summary>
		/// Company Name 
		/// </summary>
		public string Company 
			{
			get
				{
				return _versionInformation.AssemblyCompany;
				}
			}

		/// <summary>
		/// Author of the Application
		/// </summary>
		public string Author
			{
			get
				{
				return _versionInformation.Author;
				}
			}
		/// <summary>
		/// Name of process this application are running in
		/// </summary>
		public string ProcessName 
			{
			get
				{
				return _procInfo.ProcessName;
				}
			}

		/// <summary>
		/// Total Used by the Application 
		/// </summary>
		public string Memory 
			{
			get
				{
				// Passing true forces a full collection before measuring, so reading this property
				// is slow and the value is managed heap only, in whole kilobytes.
				return (GC.GetTotalMemory( true )/1024).ToString( CultureInfo.InvariantCulture ) + " K";
				}
			}

		/// <summary>
		/// 32/64Bit Application
		/// </summary>
		public string Architecture 
			{
			get
				{
				// Reports the bitness of this process, not of the operating system.
				return (IntPtr.Size == 4 ? "32" : "64") + " bit";
				}
			}

		/// <summary>
		/// Parameters escaping the executable itself
		/// </summary>
		public IEnumerable<string> Parameters
			{
			get
			{
				// Element 0 is the program itself, so it is skipped; an empty sequence means no
				// arguments.
				String[] astrArgs = Environment.GetCommandLineArgs();
				for ( Int32 nIndex = 1; nIndex < astrArgs.Length; nIndex++ )
					{
					yield return astrArgs[ nIndex ];
					}
				}
			}

		public InstallType? InstallMode
			{
			get
				{
				return _appEnvironment?.InstallMode();
				}
			}

		public String ExePath
			{
			get
				{
				return _appEnvironment?.ExeDirectory;
				}
			}

		public String AppDataPath
			{
			get
				{
				return _appEnvironment?.AppDataPath;
				}
			}

		public String UserDataPath
			{
			get
				{
				return _appEnvironment?.UserDataPath;
				}
			}

		public String TempDataPath
			{
			get
				{
				return _appEnvironment?.TempDataPath;
				}
			}

		public String ProgramFilesPath
			{
			get
				{
				// A null service makes the comparison false, so the default Program Files folder
				// is used.
				if ( _appEnvironment?.Architecture == 32 )
					{
					return Environment.GetFolderPath( Environment.SpecialFolder.ProgramFilesX86 );
					}
				return Environment.GetFolderPath( Environment.SpecialFolder.ProgramFiles );
				}
			}
		
		/// <summary>
		/// Returns the computer's ID
		/// </summary>
		public string ComputerID 
			{
			get
				{
				return MachineID.Local.ID;
				}
			}

		/// <summary>
		/// Username in context
		/// </summary>
		public string UserName
			{
			get
				{
				return Environment.UserName;
				}
			}

		/// <summary>
		/// Domain Name in Context
		/// </summary>
		public string DomainName 
			{
			get
				{
				return Environment.UserDomainName;
				}
			}

		/// <summary>
		/// Local Machine Name
		/// </summary>
		public string MachineName 
			{
			get
				{
				return Environment.MachineName;
				}
			}

		/// <summary>
		/// Returns a list of the IP's assigned to this machine
		/// </summary>
		public IEnumerable<string> IPAddress
			{
			// Lazy sequence; the DNS lookup runs again each time it is enumerated.
			get
			{
				IPHostEntry
					 ipNetInfo = null;

				try
					{
					// Lookup failures are swallowed so an offline or misconfigured machine still
					// shows a result.
					ipNetInfo = Dns.GetHostEntry( Environment.MachineName );
					}
				catch ( Exception )
					{
					// Ignored
					}

				if ( ipNetInfo != null )
					{
					foreach ( IPAddress ipAddr in ipNetInfo.AddressList )
						{
						yield return ipAddr.ToString();
						}
					}
				else
					{
					// A single marker entry replaces the list when the lookup fails.
					yield return "# Unavailable #";
					}
				}
			}

		/// <summary>
		/// Version of the Operation System
		/// </summary>
		public string OSVersion 
			{
			get
				{
				return Environment.OSVersion.ToString();
				}
			}

		/// <summary>
		/// .Net version
		/// </summary>
		public string DotNetVersion 
			{
			get
				{
				return Environment.Version.ToString();
				}
			}
		}
	}
