/*
 * Parameter object for checking several license IDs in one request for one machine and product;
 * construction captures the OS version and the English culture name.
 */
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class LicenseCheckRequest : IParameter
	{
		public string MachineID;
		public string ProductCode;
		public string[] LicenseIDs;
		public string CurrentVersion;
		public string OS;
		public string Culture;

		public LicenseCheckRequest()
		{
			//Additional Fields
			this.OS = Environment.OSVersion.ToString();
			this.Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
