/*
 * Extension methods that register WMI-backed components on a WindowsDeviceIdBuilder under fixed
 * names. Each one returns the builder from AddComponent, so the calls can be chained.
 */
using WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows.Wmi.Components;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows.Wmi
{
    /// <summary>
    /// WMI-based components for the Windows device identifier.
    /// </summary>
    public static class WmiWindowsDeviceIdBuilderExtensions
    {
        public static WindowsDeviceIdBuilder AddProcessorId(this WindowsDeviceIdBuilder builder)
        {
            return builder.AddComponent("ProcessorId", new WmiDeviceIdComponent("Win32_Processor", "ProcessorId"));
        }

        public static WindowsDeviceIdBuilder AddMotherboardSerialNumber(this WindowsDeviceIdBuilder builder)
        {
            return builder.AddComponent("MotherboardSerialNumber", new WmiDeviceIdComponent("Win32_BaseBoard", "SerialNumber"));
        }

        public static WindowsDeviceIdBuilder AddSystemDriveSerialNumber(this WindowsDeviceIdBuilder builder)
        {
            // The system drive serial uses its own component type rather than a WMI class and
            // property pair like the two methods above.
            return builder.AddComponent("SystemDriveSerialNumber", new WmiSystemDriveSerialNumberDeviceIdComponent());
        }

        /// <summary>
        /// Both flags pass straight to the component, whose filters decide which adapters
        /// contribute an address.
        /// </summary>
        public static WindowsDeviceIdBuilder AddMacAddressFromWmi(this WindowsDeviceIdBuilder builder, bool excludeWireless, bool excludeNonPhysical)
        {
            return builder.AddComponent("MACAddress", new WmiMacAddressDeviceIdComponent(excludeWireless, excludeNonPhysical));
        }
    }
}
