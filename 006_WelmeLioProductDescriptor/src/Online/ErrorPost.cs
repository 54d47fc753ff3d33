/*
 * Holds an error report's strings in public fields; the constructor fills OS and Culture from the
 * running machine, and the rest stay null.
 */
using System.Globalization;

namespace WelmeLio.Product.Descriptor.Online
{
	public class ErrorPost
	{
		public string ProductCode;
		public string LicenseID;
		public string CurrentVersion;
		public string OS;
		public string Culture;

		public string Type;

		public string Email;
		public string AdditionalInfo;

		public string ErrorID;
		public string Report;

		public ErrorPost()
		{
			OS = System.Environment.OSVersion.ToString();
			// EnglishName gives the culture's name in English whatever the user's language.
			Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
