/*
 * Contract for turning a byte array into a string representation.
 */
namespace WelmeLio.Core.Architecture.DeviceID.DeviceId
{
    public interface IByteArrayEncoder
    {
        string Encode(byte[] bytes);
    }
}
