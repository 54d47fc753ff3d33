/*
 * Error reply that adds LatestVersion to the inherited StatusCode and Message.
 */
namespace WelmeLio.Product.Descriptor.OnlineV1
{
    public class ErrorResponse : BaseResponse
    {
        public string LatestVersion;
    }
}
