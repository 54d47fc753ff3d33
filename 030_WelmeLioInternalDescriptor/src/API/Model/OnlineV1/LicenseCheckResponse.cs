/*
 * Response returning product code, latest version and an execution token string.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class LicenseCheckResponse : BaseResponse
    {
        public string ProductCode;
        public string LatestVersion;
        public string ExecutionToken;
    }
}
