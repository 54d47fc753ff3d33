/*
 * Error report for the OnlineV1 messages: the OnlineV0 fields plus MachineID. The caller fills the
 * identifying and report fields, while OS and Culture are read when the object is built.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV1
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
            : base()
        {
            OS = Environment.OSVersion.ToString();
            Culture = CultureInfo.CurrentCulture.EnglishName;
        }
    }
}
