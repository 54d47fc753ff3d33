using System;

namespace WelmeLio.Core.Forms.CommandStructure.PropertyCapture
{
    /// <summary>
    /// The arguments that PropertyCaptureEventHandler names.
    /// </summary>
    public class PropertyCaptureEventArgs : EventArgs
    {
    }
}
