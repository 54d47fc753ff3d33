/*
 * Requests a license for a product on one machine, identified by ProductCode and MachineID; OS and
 * Culture are taken from the environment when it is created.
 */
using System;
using System.Globalization;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Product.Descriptor.OnlineV1
{
    public class ProLicenseRequest : IParameter
    {
        public string ProductCode;
        public string MachineID;

        public string OS;
        public string Culture;

        public ProLicenseRequest()
            : base()
        {
            OS = Environment.OSVersion.ToString();
            Culture = CultureInfo.CurrentCulture.EnglishName;
        }
    }
}
