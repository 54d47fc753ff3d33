/*
 * Adds no fields and carries only base status, message and time.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class LicenseSyncResponse : BaseResponse
    {
    }
}
