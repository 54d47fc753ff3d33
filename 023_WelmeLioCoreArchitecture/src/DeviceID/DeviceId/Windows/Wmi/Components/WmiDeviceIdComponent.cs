/*
 * Builds a device-ID value by querying one property of a WMI class and joining every string value
 * returned. The values are sorted and comma-joined, and the result is null when nothing usable is
 * found.
 */
using System.Collections.Generic;
using System.Management;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Windows.Wmi.Components
{
    public class WmiDeviceIdComponent : IDeviceIdComponent
    {
        #region Fields

        private readonly string _className;
        private readonly string _propertyName;

        #endregion

        #region Constructors

        public WmiDeviceIdComponent(string className, string propertyName)
        {
            _className = className;
            _propertyName = propertyName;
        }

        #endregion

        #region Public methods

        public string GetValue()
        {
            var values = new List<string>();

            try
            {
                // The class and property names are concatenated straight into the WQL query text.
                var query = "SELECT " + _propertyName + " FROM " + _className;
                using (var searcher = new ManagementObjectSearcher(query))
                using (var results = searcher.Get())
                {
                    foreach (var result in results)
                    {
                        using (result)
                        {
                            // Values that are not strings, including null, are skipped.
                            if (result[_propertyName] is string value)
                                values.Add(value);
                        }
                    }
                }
            }
            catch
            {
            }

            // Any query failure is swallowed, leaving whatever was collected before it. Sorting
            // makes the result independent of enumeration order, so values "B" and "A" give "A,B".
            values.Sort();

            if (values.Count > 0)
                return string.Join(",", values.ToArray());

            // Null when no string value was found, including when the query failed before yielding
            // one.
            return null;
        }

        #endregion
    }
}
