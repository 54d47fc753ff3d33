/*
 * Request with machine, product, version type, licence ID and current version, plus base fields.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class VersionEnquiry : BaseRequest
    {
        public string MachineID;
        public string ProductCode;
        public string VersionType;
        public string LicenseID;
        public string CurrentVersion;
    }
}
