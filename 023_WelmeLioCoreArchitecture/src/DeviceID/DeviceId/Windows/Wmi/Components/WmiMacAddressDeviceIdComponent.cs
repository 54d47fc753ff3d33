/*
 * Reads network adapters through a WMI query and keeps those that pass the two filters chosen at
 * construction. Any failure during the query is swallowed, so addresses added before the failure
 * are still returned.
 */
using System.Collections.Generic;
using System.Management;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows.Wmi.Components
{
    /// <summary>
    /// The MAC addresses of the network adapters from Win32_NetworkAdapter, sorted and comma-joined.
    /// </summary>
    public class WmiMacAddressDeviceIdComponent : IDeviceIdComponent
    {
        /// <summary>
        /// AdapterTypeId value of wireless adapters.
        /// </summary>
        private const ushort WirelessAdapterType = 9;

        private readonly bool _excludeWireless;
        private readonly bool _excludeNonPhysical;

        public WmiMacAddressDeviceIdComponent(bool excludeWireless, bool excludeNonPhysical)
        {
            _excludeWireless = excludeWireless;
            _excludeNonPhysical = excludeNonPhysical;
        }

        /// <summary>
        /// Returns null when the query fails or no adapter qualifies.
        /// </summary>
        public string GetValue()
        {
            var values = new List<string>();

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT MACAddress, PhysicalAdapter, AdapterTypeId FROM Win32_NetworkAdapter"))
                using (var results = searcher.Get())
                {
                    foreach (var result in results)
                    {
                        using (result)
                        {
                            // Adapters whose MAC address is not a non-empty string are skipped,
                            // whatever the flags say.
                            if (!(result["MACAddress"] is string macAddress) || string.IsNullOrEmpty(macAddress))
                                continue;

                            // When non-physical adapters are excluded, a missing or non-bool
                            // PhysicalAdapter value counts as non-physical and the adapter is
                            // dropped.
                            if (_excludeNonPhysical && !(result["PhysicalAdapter"] is bool physical && physical))
                                continue;

                            // Unlike the physical check, a missing AdapterTypeId never excludes
                            // the adapter.
                            if (_excludeWireless && result["AdapterTypeId"] is ushort adapterType && adapterType == WirelessAdapterType)
                                continue;

                            values.Add(macAddress);
                        }
                    }
                }
            }
            catch
            {
            }

            // Sorting makes the value independent of WMI's enumeration order. For example,
            // adapters found as B and then A give "A,B".
            values.Sort();

            if (values.Count > 0)
                return string.Join(",", values.ToArray());

            return null;
        }
    }
}
