/*
 * Lets arrow keys carry keyboard focus out of a list box that has exactly one selected item. Up on
 * the first item, Down on the last, and Left or Right from any item move focus to the neighbouring
 * control. When the list gains focus with nothing selected, its first item is selected. Both
 * handlers are hooked on attach and removed on detach.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.Focusing
{
    public class ListBoxFocusBehavior : Behavior<ListBox>
    {
        #region Method

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any modifier, a key aimed at a nested TextBox, or zero or several selected items
            // leaves the key to default handling.
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;

            if (e.OriginalSource is TextBox)
                return;

            if (sender is not ListBox listBox)
                return;

            if (listBox.SelectedItems.Count != 1)
                return;

            switch (e.Key)
            {
                // Up and Down leave the list only at its ends; elsewhere they fall through to
                // normal item navigation. For example, with 5 items and index 4 selected, Down
                // moves focus out.
                case Key.Up when listBox.SelectedIndex == 0:
                    listBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    e.Handled = true;
                    break;
                case Key.Down when listBox.SelectedIndex == listBox.Items.Count - 1:
                    listBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    e.Handled = true;
                    break;
                case Key.Left:
                    listBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                    e.Handled = true;
                    break;
                case Key.Right:
                    listBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                    e.Handled = true;
                    break;
            }
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is not ListBox listBox)
                return;

            // An empty list is left untouched, since it has no index 0.
            if (listBox.SelectedItems.Count == 0 && listBox.Items.Count > 0)
                listBox.SelectedIndex = 0;
        }

        #endregion
    }
}
