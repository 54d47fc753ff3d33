/*
 * Error report request with machine, product, licence, version, type, email, extra info, error ID
 * and report text.
 */
using System;

namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class ErrorPost : BaseRequest
    {
        public string MachineID;
        public string ProductCode;
        public string LicenseID;
        public string CurrentVersion;
        public string Type;
        public string Email;
        public string AdditionalInfo;
        public string ErrorID;

        public string Report;
    }
}
