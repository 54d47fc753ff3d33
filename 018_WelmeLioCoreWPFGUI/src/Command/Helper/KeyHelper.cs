using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Command.Helper
{
    /// <summary>
    /// Checks on keys used in key gestures.
    /// </summary>
    public static class KeyHelper
    {
        /// <summary>
        /// True when the key can be the main key of a gesture: not None, not a modifier key and not
        /// a key the input system processes itself.
        /// </summary>
        public static bool IsUsable(this Key key)
        {
            switch (key)
            {
                case Key.None:
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LWin:
                case Key.RWin:
                case Key.System:
                case Key.ImeProcessed:
                case Key.DeadCharProcessed:
                    return false;
                default:
                    return true;
            }
        }
    }
}
