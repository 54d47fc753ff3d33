namespace WelmeLio.Core.Forms.CommandStructure.PropertyCapture
{
    /// <summary>
    /// The sender that PropertyCaptureEventHandler names.
    /// </summary>
    public class PropertyMonitor
    {
    }
}
