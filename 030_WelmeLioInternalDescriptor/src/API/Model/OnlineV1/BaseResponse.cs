/*
 * Status code, message and remote time shared by the response models.
 */
namespace WelmeLio.Internal.Descriptor.API.Model.OnlineV1
{
    public class BaseResponse
    {
        public string StatusCode;
        public string Message;
        public string RemoteTime;
    }
}
