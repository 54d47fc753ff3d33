/*
 * Request naming machine, product, current version and an array of any number of licence IDs.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class LicenseCheckRequest : BaseRequest
    {
        public string MachineID;
        public string ProductCode;
        public string[] LicenseIDs;
        public string CurrentVersion;
    }
}
