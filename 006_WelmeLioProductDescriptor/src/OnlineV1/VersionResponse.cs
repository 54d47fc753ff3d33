/*
 * Version reply: inherited StatusCode and Message plus the latest version.
 */
namespace WelmeLio.Product.Descriptor.OnlineV1
{
    public class VersionResponse : BaseResponse
    {
        public string LatestVersion;
    }
}
