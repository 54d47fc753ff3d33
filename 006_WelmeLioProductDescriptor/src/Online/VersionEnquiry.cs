/*
 * Carries product, license ID and version strings; the constructor records the machine's OS and
 * current culture, leaving the others null.
 */
using System.Globalization;

namespace WelmeLio.Product.Descriptor.Online
{
	public class VersionEnquiry
	{
		public string ProductCode;
		public string LicenseID;
		public string CurrentVersion;
		public string OS;
		public string Culture;

		public VersionEnquiry()
		{
			OS = System.Environment.OSVersion.ToString();
			Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
