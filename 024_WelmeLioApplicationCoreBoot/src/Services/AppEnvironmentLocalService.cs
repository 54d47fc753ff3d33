using System;
using System.IO;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.Boot.Services
	{

	///<summary>Provides Common Application environment parameters, depending on the local mode
	///installed sets the folders for system wide saving
	///standalone sets the folders to the local folder
	///</summary>
	public class AppEnvironmentLocalService : AppEnvironmentService
		{
		///<summary>
		///Constructor AppEnvironmentLocalService
		///</summary>
		public AppEnvironmentLocalService()
			{}

		///<summary>Provide folder path
		///Modify <see name="AppEnvironmentService"/> to provide local standalone data folders
		///</summary>
		///<exception cref="System.Security.SecurityException"/>
		protected override String InitialiseAppDataPath()
			{
			IAppProductService productService;

			productService = ZoneApplication.Current.Services.Locate<IAppProductService>();
			// Portable builds that are not installed keep the base folders; every other case uses
			// the system-wide locations below.
			if (productService.AllowPortable && IsInstalledSystem() == false)
				return base.InitialiseAppDataPath();

			String strCompanyPath = GetCompanyPathName();
			String strAssemblyName = CleanNameForPath(ProductName);

			// Machine-wide data path: CommonApplicationData, then company folder, then product
			// name cleaned for use in a path.
			return String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.DirectorySeparatorChar.ToString(),
				strCompanyPath, Path.DirectorySeparatorChar.ToString(), strAssemblyName);
			}

		///<summary>Provide folder path
		///Modify <see name="AppEnvironmentService"/> to provide local standalone data folders
		///</summary>
		///<exception cref="System.Security.SecurityException"/>
		protected override String InitialiseUserDataPath()
			{
			IAppProductService productService;

			productService = ZoneApplication.Current.Services.Locate<IAppProductService>();
			// Same portable rule as the application data path, so all three folders move together.
			if (productService.AllowPortable && IsInstalledSystem() == false)
				return base.InitialiseUserDataPath();

			String strCompanyPath = GetCompanyPathName();
			String strAssemblyName = CleanNameForPath(ProductName);

			// Per-user data path under the roaming ApplicationData folder, arranged as company
			// then product.
			return String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.DirectorySeparatorChar.ToString(),
				strCompanyPath, Path.DirectorySeparatorChar.ToString(), strAssemblyName);
			}

		///<summary>Provide folder path
		///Modify <see name="AppEnvironmentService"/> to provide local standalone data folders
		///</summary>
		///<exception cref="System.Security.SecurityException"/>
		protected override String InitialiseTempDataPath()
			{
			IAppProductService productService;

			productService = ZoneApplication.Current.Services.Locate<IAppProductService>();
			// Same portable rule again, applied to the temp folder.
			if (productService.AllowPortable && IsInstalledSystem() == false)
				return base.InitialiseTempDataPath();

			String strCompanyPath = GetCompanyPathName();
			String strAssemblyName = CleanNameForPath(ProductName);

			// The temp folder sits under the local, non-roaming application data, one level below
			// the product folder, in TEMP_DATA_FOLDER.
			return String.Concat(new String[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.DirectorySeparatorChar.ToString(),
				strCompanyPath, Path.DirectorySeparatorChar.ToString(), strAssemblyName, Path.DirectorySeparatorChar.ToString(), TEMP_DATA_FOLDER });
			}
		}
	}
