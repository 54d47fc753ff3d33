/*
 * Builds a device identifier by passing each component through the encoder given at construction
 * and joining the results into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Formatters
{
    /// <summary>
    /// Joins the encoded components with '.', in the order of their names.
    /// </summary>
    public class StringDeviceIdFormatter : IDeviceIdFormatter
    {
        private readonly IDeviceIdComponentEncoder _encoder;

        public StringDeviceIdFormatter(IDeviceIdComponentEncoder encoder)
        {
            _encoder = encoder ?? throw new ArgumentNullException(nameof(encoder));
        }

        public string GetDeviceId(IDictionary<string, IDeviceIdComponent> components)
        {
            if (components == null)
                throw new ArgumentNullException(nameof(components));

            // Sorting by ordinal key makes the result independent of the dictionary's order:
            // components named B and A that encode to "y" and "x" give "x.y".
            return string.Join(".", components.OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => _encoder.Encode(x.Value)));
        }
    }
}
