/*
 * Error report result that adds a latest version to the base status and message.
 */
namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class ErrorResponse: BaseResponse
	{
		public string LatestVersion;
	}
}
