using System;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Components
{
    /// <summary>
    /// A component whose value comes from a delegate, such as the machine name.
    /// </summary>
    public class DeviceIdComponent : IDeviceIdComponent
    {
        private readonly Func<string> _valueFactory;

        public DeviceIdComponent(Func<string> valueFactory)
        {
            _valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
        }

        public string GetValue()
        {
            return _valueFactory.Invoke();
        }
    }
}
