/*
 * Version check parameter with the OnlineV0 fields plus a machine identifier; the constructor
 * fills OS and culture from the environment at creation time.
 */
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class VersionEnquiry : IParameter
	{
		public string MachineID;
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
