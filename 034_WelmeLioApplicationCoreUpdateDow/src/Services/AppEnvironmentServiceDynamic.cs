/*
 * Environment service built from an executable path. When IsInstalledSystem reports an installed
 * product, it puts app data under the machine-wide common data folder, user data under roaming
 * application data and temp data under local application data. Each of these sits in a company
 * subfolder and then a product subfolder; otherwise the base class paths are kept.
 */
using System;
using WelmeLio.ApplicationCore.Boot.Services;

namespace WelmeLio.ApplicationCore.UpdateDownload.Services
{
	public class AppEnvironmentServiceDynamic : AppEnvironmentService
	{
		public AppEnvironmentServiceDynamic(string exePath)
			: base(exePath)
		{
		}
		protected override string InitialiseAppDataPath()
		{
			if (this.IsInstalledSystem() == false)
			{
				return base.InitialiseAppDataPath();
			}

			string compPath = this.GetCompanyPathName();
			string prodPath = this.CleanNameForPath(this.ProductName);

			// Example shape: the common application data folder, then the company path name, then
			// the product name cleaned for use in a path.
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + System.IO.Path.DirectorySeparatorChar + compPath + System.IO.Path.DirectorySeparatorChar + prodPath;
		}

		protected override string InitialiseUserDataPath()
		{
			if (this.IsInstalledSystem() == false)
			{
				return base.InitialiseUserDataPath();
			}
			string compPath = this.GetCompanyPathName();
			string prodPath = this.CleanNameForPath(this.ProductName);

			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + System.IO.Path.DirectorySeparatorChar + compPath + System.IO.Path.DirectorySeparatorChar + prodPath;
		}

		protected override string InitialiseTempDataPath()
		{
			if (this.IsInstalledSystem() == false)
			{
				return base.InitialiseTempDataPath();
			}
			string compPath = this.GetCompanyPathName();
			string prodPath = this.CleanNameForPath(this.ProductName);

			// Unlike the other two paths, temp data gets an extra _Working subfolder below the
			// product folder.
			return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + System.IO.Path.DirectorySeparatorChar + compPath + System.IO.Path.DirectorySeparatorChar + prodPath + System.IO.Path.DirectorySeparatorChar + "_Working";
		}
	}
}
