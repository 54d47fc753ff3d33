/*
 * Sync result with nothing beyond the base status code and message.
 */
namespace WelmeLio.Internal.Descriptor.OnlineV1
{
	public class LicenseSyncResponse : BaseResponse
	{
	}
}
