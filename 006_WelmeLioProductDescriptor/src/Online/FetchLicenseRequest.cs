/*
 * Carries a license request's strings; the constructor fills OS and Culture from the current
 * machine, and the other fields stay null until set.
 */
using System.Globalization;

namespace WelmeLio.Product.Descriptor.Online
{
	public class FetchLicenseRequest
	{
		public string ProductCode;
		public string EmailAddress;
		public string CurrentLicense;
		public string OS;
		public string Culture;

		public FetchLicenseRequest()
		{
			OS = System.Environment.OSVersion.ToString();
			Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
