using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Components;
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId
{
    /// <summary>
    /// Collects named components and turns them into a device identifier through the formatter.
    /// </summary>
    public class DeviceIdBuilder
    {
        public IDeviceIdFormatter Formatter { get; set; }

        public IDictionary<string, IDeviceIdComponent> Components { get; } = new Dictionary<string, IDeviceIdComponent>();

        /// <summary>
        /// A component added under a name already used replaces the earlier one.
        /// </summary>
        public DeviceIdBuilder AddComponent(string name, IDeviceIdComponent component)
        {
            Components[name] = component;
            return this;
        }

        public DeviceIdBuilder AddMachineName()
        {
            return AddComponent("MachineName", new DeviceIdComponent(() => Environment.MachineName));
        }

        /// <summary>
        /// Adds the Windows-only components; on other systems they are skipped.
        /// </summary>
        public DeviceIdBuilder OnWindows(Action<WindowsDeviceIdBuilder> windowsBuilderConfiguration)
        {
            windowsBuilderConfiguration?.Invoke(new WindowsDeviceIdBuilder(this));
            return this;
        }

        public override string ToString()
        {
            if (Formatter == null)
                throw new InvalidOperationException("The Formatter property must not be null in order for ToString to be called.");

            return Formatter.GetDeviceId(Components);
        }
    }
}
