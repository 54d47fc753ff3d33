using WelmeLio.Core.Forms.CommandStructure.Events;

namespace WelmeLio.Core.Forms.CommandStructure.PropertyCapture
{
    /// <summary>
    /// Puts property changes on the broker's undo stack: Capture is called before the property
    /// changes, records its value as a CmdPropertyCapture and raises PropertyCapture for it.
    /// Nothing is captured while the broker is undoing or redoing.
    /// </summary>
    public class PropertyMonitor
    {
        private readonly CommandBroker _cmdBroker;

        public PropertyMonitor(CommandBroker cmdBroker)
        {
            _cmdBroker = cmdBroker;
        }

        public CommandBroker CmdBroker => _cmdBroker;

        public event PropertyCaptureEventHandler PropertyCaptured;

        public bool Capture(object objSource, string strPropertyName)
        {
            if (_cmdBroker.UndoRedo) return false;

            CmdPropertyCapture cmdCapture = new CmdPropertyCapture(objSource, strPropertyName);

            // False when the property is missing or read-only; nothing is then recorded.
            if (!cmdCapture.Execute(null, null)) return false;

            _cmdBroker.UndoStack.Push(cmdCapture);
            PropertyCaptured?.Invoke(this, new PropertyCaptureEventArgs(cmdCapture));

            return true;
        }
    }
}
