/*
 * Wraps a DeviceIdBuilder so that components are added only when running on Windows and are
 * silently skipped elsewhere.
 */
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Internal;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows
{
    public class WindowsDeviceIdBuilder
    {
        private readonly DeviceIdBuilder _baseBuilder;
        public WindowsDeviceIdBuilder(DeviceIdBuilder baseBuilder)
        {
            // A null base builder is rejected at construction.
            _baseBuilder = baseBuilder ?? throw new System.ArgumentNullException(nameof(baseBuilder));
        }

        public WindowsDeviceIdBuilder AddComponent(string name, IDeviceIdComponent component)
        {
            if (OS.IsWindows)
            {
                _baseBuilder.AddComponent(name, component);
            }
            // Returns itself even when the component was skipped, so chained calls keep working on
            // any OS.
            return this;
        }
    }
}
