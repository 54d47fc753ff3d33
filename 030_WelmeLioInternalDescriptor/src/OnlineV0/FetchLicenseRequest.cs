/*
 * Parameter object asking for a license by product code, email address and current license;
 * construction records the OS version and the English culture name automatically.
 */
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.OnlineV0
{
	public class FetchLicenseRequest : IParameter
	{
		public string ProductCode;
		public string EmailAddress;
		public string CurrentLicense;
		public string OS;
		public string Culture;

		public FetchLicenseRequest()
		{
			//Additional Fields
			this.OS = Environment.OSVersion.ToString();
			this.Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
