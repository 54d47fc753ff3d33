/*
 * Requests a license by product code, email address and current license; OS and Culture are set
 * from the machine and current culture at construction, and the rest stay null until assigned.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV0
{
    public class FetchLicenseRequest : IParameter
    {
        public string ProductCode;
        public string EmailAddress;
        public string CurrentLicense;
        public string OS;
        public string Culture;

        public FetchLicenseRequest()
            : base()
        {
            OS = Environment.OSVersion.ToString();
            Culture = CultureInfo.CurrentCulture.EnglishName;
        }
    }
}
