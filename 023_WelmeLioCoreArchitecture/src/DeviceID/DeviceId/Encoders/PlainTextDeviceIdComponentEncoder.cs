namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Encoders
{
    /// <summary>
    /// Uses the component's value as it is; a missing value becomes an empty string.
    /// </summary>
    public class PlainTextDeviceIdComponentEncoder : IDeviceIdComponentEncoder
    {
        public string Encode(IDeviceIdComponent component)
        {
            return component.GetValue() ?? string.Empty;
        }
    }
}
