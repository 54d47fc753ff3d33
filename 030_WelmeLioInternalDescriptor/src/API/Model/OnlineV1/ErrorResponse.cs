/*
 * Response model adding a latest-version string to the base status fields.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class ErrorResponse : BaseResponse
    {
        public string LatestVersion;
    }
}
