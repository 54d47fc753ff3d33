/*
 * Contract for hashing a byte array into another byte array.
 */
namespace WelmeLio.Core.Architecture.DeviceID.DeviceId
{
    public interface IByteArrayHasher
    {
        byte[] Hash(byte[] bytes);
    }
}
