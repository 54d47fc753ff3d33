/*
 * Response with latest version and two flags, Licensed and Revoked.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class VersionResponse : BaseResponse
    {
        public string LatestVersion;
        public bool Licensed;
        public bool Revoked;
    }
}
