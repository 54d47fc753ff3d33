// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to close itself
    public class MsgCloseView
    {
        /// <summary>
        /// Null with the parameterless constructor.
        /// </summary>
        private readonly bool? _result;

        public MsgCloseView() { }
        public MsgCloseView(bool? result)
        {
            _result = result;
        }

        public bool? Result => _result;
    }
}
