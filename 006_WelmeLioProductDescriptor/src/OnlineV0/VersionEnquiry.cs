/*
 * Asks for version information about a product identified by code, license ID and installed
 * version; the constructor fills OS and Culture from the environment and leaves the other fields
 * null.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV0
{
    public class VersionEnquiry : IParameter
    {
        public string ProductCode;
        public string LicenseID;
        public string CurrentVersion;
        public string OS;
        public string Culture;

        public VersionEnquiry()
            : base()
        {
            OS = Environment.OSVersion.ToString();
            Culture = CultureInfo.CurrentCulture.EnglishName;
        }
    }
}
