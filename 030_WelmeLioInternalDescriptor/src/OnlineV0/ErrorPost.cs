/*
 * Carries an error report as a parameter object; the constructor fills the OS and culture fields
 * from the running machine, and the caller sets the rest.
 */
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.OnlineV0
{
	public class ErrorPost : IParameter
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
			//Additional Fields
			this.OS = Environment.OSVersion.ToString();
			// EnglishName gives the current culture's name in English, for example "English
			// (United States)", whatever the display language.
			this.Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
