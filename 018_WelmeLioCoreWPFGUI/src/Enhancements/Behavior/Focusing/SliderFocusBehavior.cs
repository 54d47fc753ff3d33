/*
 * Makes Up and Down on a slider move keyboard focus to the control above or below instead of
 * changing the value. Other keys keep their normal slider behaviour. The key handler is hooked
 * when the behavior attaches and removed when it detaches.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.Focusing
{
    public class SliderFocusBehavior : Behavior<Slider>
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
            // Keys pressed with any modifier, such as Ctrl+Up, pass through untouched.
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;

            if (sender is not Slider slider)
                return;

            switch (e.Key)
            {
                case Key.Up:
                    slider.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    // Marking the key handled in the preview phase keeps it from reaching the
                    // slider's own key handling.
                    e.Handled = true;
                    break;
                case Key.Down:
                    slider.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    e.Handled = true;
                    break;
            }
        }

        #endregion
    }
}
