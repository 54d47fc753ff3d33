/*
 * Contract for combining named components into a single device identifier string.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId
{
    public interface IDeviceIdFormatter
    {
        string GetDeviceId(IDictionary<string, IDeviceIdComponent> components);
    }
}
