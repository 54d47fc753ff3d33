/*
 * Reports whether the left or right Shift or Ctrl key is down, by reading the keyboard state at
 * the moment of the call.
 */
using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Helper
{
    public class GeneralHelper
    {
        public static bool IsShiftPressed()
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                return true;

            return false;
        }

        public static bool IsControlPressed()
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                return true;

            return false;
        }
    }
}
