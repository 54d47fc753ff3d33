/*
 * Version enquiry for the OnlineV1 messages, adding MachineID to product code, license ID and
 * current version; OS and Culture come from the environment at construction.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV1
{
    public class VersionEnquiry : IParameter
    {
        public string MachineID;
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
