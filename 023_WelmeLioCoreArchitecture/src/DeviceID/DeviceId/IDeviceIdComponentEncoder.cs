/*
 * Contract for encoding one device-identifier component as a string.
 */
namespace WelmeLio.Core.Architecture.DeviceID.DeviceId
{
    public interface IDeviceIdComponentEncoder
    {
        string Encode(IDeviceIdComponent component);
    }
}
