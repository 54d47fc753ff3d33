using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// Editable text box that ends the editing of the nearest IEditableItem view model.
    /// When the value is committed (Enter or losing focus) or cancelled (Esc), the view model's editing property is set to false
    /// </summary>
    public class TextBoxEditableItem : TextBox
    {
        #region Data Definitions
        /// <summary>
        /// Text captured after initialization, once bindings have resolved, and restored when Esc is pressed.
        /// </summary>
        private string _strOriginalValue = string.Empty;
        #endregion

        #region Constructors
        public TextBoxEditableItem()
            : base()
        {
            // Only focusable element so they can edit the value
            Focusable = true;
            // Don't need a focus visual
            FocusVisualStyle = null;
        }
        #endregion
        #region Method Overrides
        /// <summary>
        /// Raises the System.Windows.FrameworkElement.Initialized event. This method
        /// is invoked whenever System.Windows.FrameworkElement.IsInitialized is set to
        /// true internally.
        /// </summary>
        /// <param name="e">
        /// The System.Windows.RoutedEventArgs that contains the event data.
        /// </param>
        protected override void OnInitialized(EventArgs e)
        {
            // Save the original value in case they cancel it
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => _strOriginalValue = this.Text));

            // Take focus and select the whole text
            Focus();
            SelectAll();
            base.OnInitialized(e);
        }

        /// <summary>
        /// Invoked whenever an unhandled Keyboard.LostKeyboardFocus attached event
        /// reaches this class in its route.
        /// </summary>
        /// <param name="e">
        /// The System.Windows.RoutedEventArgs that contains the event data.
        /// </param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Without an IEditableItem DataContext up the tree, losing focus only does the default
            // handling.
            IEditableItem editableItem = this.FindViewModel();


            if (editableItem != null)
            {
                // Pushes the text to the source; editing ends only if validation reports no error.
                if (this.UpdateData())
                {
                    editableItem.IsEditing = false;
                }

                // Do not lose focus if invalid
                else
                {
                    // Focus is taken back so the user stays on the invalid value.
                    Focus();
                }
            }

            base.OnLostFocus(e);
        }

        /// <summary>
        /// Invoked whenever an unhandled Keyboard.KeyDown attached event reaches
        /// this class in its route.
        /// </summary>
        /// <param name="e">
        /// The System.Windows.Input.KeyEventArgs that contains the event data.
        /// </param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            IEditableItem editableItem = this.FindViewModel();

            if (editableItem != null)
            {
                if (e.Key == Key.Return)
                {
                    // Update the binding source if valid. This will fire a property changed handler, allowing the person to make updates behind the scene
                    if (this.UpdateData())
                    {
                        editableItem.IsEditing = false;
                    }

                    // Return is always marked handled while an IEditableItem is found, even when
                    // the value is invalid.
                    e.Handled = true;
                }

                // If Esc key is pressed, restore the original value
                else if (e.Key == Key.Escape)
                {
                    // The original text is pushed through the binding as well, so a source that
                    // was already updated while typing gets the original value back.
                    this.Text = _strOriginalValue;

                    // Update the binding source if valid. This will fire a property changed handler, allowing the person to make updates behind the scene
                    if (this.UpdateData())
                    {
                        editableItem.IsEditing = false;
                    }

                    e.Handled = true;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Updates the binding source if it is valid
        /// </summary>
        /// <returns>True if the validation passed, false if it did not update, due to a validation error</returns>
        private bool UpdateData()
        {
            BindingExpression be = this.GetBindingExpression(TextBox.TextProperty);

            if (be != null)
            {
                be.UpdateSource();
                // HasError reflects validation run by this UpdateSource call.
                return !be.HasError;
            }

            // With no binding there is nothing to validate, so it counts as success.
            return true;
        }

        /// <summary>
        /// Finds the first view model (IEditableItem) in the visual tree
        /// </summary>
        /// <returns>The view model with the IEditableItem object, null if not found</returns>
        private IEditableItem FindViewModel()
        {
            FrameworkElement parent = this;

            // Look until we find the view model
            while (parent != null)
            {
                IEditableItem viewModel = parent.DataContext as IEditableItem;

                if (viewModel != null)
                {
                    return viewModel;
                }

                // The search also stops at the first parent that is not a FrameworkElement.
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
            }

            return null;
        }
        #endregion
    }
}
