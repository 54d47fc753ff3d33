/*
 * Error report parameter with the same fields as the OnlineV0 one plus a machine identifier; the
 * constructor fills OS and culture from the current environment, and the caller sets everything
 * else.
 */
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class ErrorPost : IParameter
	{
		public string MachineID;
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
			this.Culture = CultureInfo.CurrentCulture.EnglishName;
		}
	}
}
