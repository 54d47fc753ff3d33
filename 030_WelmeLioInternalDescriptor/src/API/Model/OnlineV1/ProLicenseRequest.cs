using System;

namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    /// <summary>Request object to retrieve a free 30 day license for Pro features.</summary>
    public class ProLicenseRequest
    {
        /// <summary>ID of the customer's machine.</summary>
        public string MachineID;

        /// <summary>The OS the customer is using.</summary>
        public string OS;

        /// <summary>The Culture currently selected on the customer's machine.</summary>
        public string Culture;

        /// <summary>Code of the product the license is requested for.</summary>
        public string ProductCode;

        /// <summary>
        /// OS and Culture are captured when the object is built; MachineID and ProductCode stay
        /// null until set.
        /// </summary>
        public ProLicenseRequest()
        {
            OS = System.Environment.OSVersion.ToString();
            // English display name, for example "English (United States)", not a culture code such
            // as "en-US".
            Culture = System.Globalization.CultureInfo.CurrentCulture.EnglishName;
        }
    }
}
