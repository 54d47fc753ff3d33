/*
 * Carries an error report to be sent online: the caller fills the product, license, version,
 * contact and report fields, while OS and Culture are read from the running machine when the
 * object is constructed.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV0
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
            : base()
        {
            OS = Environment.OSVersion.ToString();
            Culture = CultureInfo.CurrentCulture.EnglishName;
        }
    }
}
