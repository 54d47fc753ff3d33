/*
 * One source of a string value that contributes to a device identifier.
 */
namespace WelmeLio.Core.Architecture.DeviceID.DeviceId
{
    public interface IDeviceIdComponent
    {
        string GetValue();
    }
}
