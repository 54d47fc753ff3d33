/*
 * Parameter object requesting a license for one product on one machine; its constructor stores the
 * current OS version and English culture name.
 */
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class ProLicenseRequest : IParameter
	{
		public string ProductCode;
		public string MachineID;
		public string OS;
		public string Culture;

		public ProLicenseRequest()
		{
			//Additional Fields
			this.OS = Environment.OSVersion.ToString();
			this.Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
