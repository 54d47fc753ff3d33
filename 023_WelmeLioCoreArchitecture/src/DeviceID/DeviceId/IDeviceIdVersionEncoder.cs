/*
 * Packs a device identifier and a version number into one string and splits them back out.
 */
namespace WelmeLio.Core.Architecture.DeviceID.DeviceId
{
    public interface IDeviceIdVersionEncoder
    {
        string Encode(string deviceId, int version);
        bool TryDecode(string value, out string deviceId, out int version);
    }
}
