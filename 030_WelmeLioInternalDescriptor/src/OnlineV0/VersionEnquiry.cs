/*
 * Parameter object for a version check by product, license and current version; construction
 * captures the running OS version and culture name.
 */
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.OnlineV0
{
	public class VersionEnquiry : IParameter
	{
		public string ProductCode;
		public string LicenseID;
		public string CurrentVersion;
		public string OS;
		public string Culture;

		public VersionEnquiry()
		{
			//Additional Fields
			this.OS = Environment.OSVersion.ToString();
			this.Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
