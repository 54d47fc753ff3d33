/*
 * Turns Up into a focus move to the control above, and Down or Return into a move to the control
 * below, for single-line text boxes, so a form can be walked with the keyboard. Any modifier key,
 * or a text box that accepts Return, skips this handling.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.Focusing
{
    public class TextBoxFocusBehavior : Behavior<TextBox>
    {
        #region Method

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;

            if (sender is not TextBox textBox)
                return;

            // Multi-line boxes need Up, Down and Return for caret movement and new lines.
            if (textBox.AcceptsReturn) // Textfelder mit mehreren Zeilen
                return;

            switch (e.Key)
            {
                case Key.Up:
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    e.Handled = true;
                    break;
                case Key.Down:
                // Return shares Down's path, so pressing Enter advances focus.
                case Key.Return:
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    e.Handled = true;
                    break;
            }
        }

        #endregion
    }
}
