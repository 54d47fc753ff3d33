/*
 * Finds the serial number of the physical disk holding the Windows system folder. It walks WMI
 * from that logical disk to its partitions and then to their disk drives. The first string serial
 * found is returned, and the result is null on any failure or when none is found.
 */
using System;
using System.Linq;
using System.Management;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows.Wmi.Components
{
    public class WmiSystemDriveSerialNumberDeviceIdComponent : IDeviceIdComponent
    {
        public string GetValue()
        {
            try
            {
                var systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                // Fewer than two characters cannot hold a drive letter and colon, so no query is
                // made.
                if(string.IsNullOrEmpty(systemFolder) || systemFolder.Length < 2)
                {
                    return null;
                }

                // Example: a system folder of "C:\Windows\system32" gives "C:", the form
                // Win32_LogicalDisk uses for DeviceId.
                var deviceId = systemFolder.Substring(0, 2);

                using (var searcher1 = new ManagementObjectSearcher($"SELECT * FROM Win32_LogicalDisk where DeviceId = '{deviceId}'"))
                {
                    foreach(ManagementObject logicalDisk in searcher1.Get().OfType<ManagementObject>())
                    {
                        foreach(ManagementObject partition in logicalDisk.GetRelated("Win32_DiskPartition").OfType<ManagementObject>())
                        {
                            foreach(ManagementObject disk in partition.GetRelated("Win32_DiskDrive").OfType<ManagementObject>())
                            {
                                // Returns at the first drive with a string serial, so any later
                                // partitions or drives are ignored.
                                if (disk["SerialNumber"] is string serialNumber)
                                    return serialNumber;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Reached when nothing matched or when any WMI call threw.
            return null;
        }
    }
}
