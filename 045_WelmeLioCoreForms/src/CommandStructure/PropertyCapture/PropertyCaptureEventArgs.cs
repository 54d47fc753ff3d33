using System;

namespace WelmeLio.Core.Forms.CommandStructure.PropertyCapture
{
    /// <summary>
    /// Names the captured property and the undo command that holds its previous value.
    /// </summary>
    public class PropertyCaptureEventArgs : EventArgs
    {
        private readonly CmdPropertyCapture _cmdCapture;

        public PropertyCaptureEventArgs(CmdPropertyCapture cmdCapture)
        {
            _cmdCapture = cmdCapture;
        }

        public CmdPropertyCapture Capture => _cmdCapture;

        public object Source => _cmdCapture.Source;

        public string PropertyName => _cmdCapture.PropertyName;
    }
}
