/*
 * Request sending a machine ID with an array of certificate strings.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class LicenseSyncRequest : BaseRequest
    {
        public string MachineID;
        public string[] Certificates;
    }
}
