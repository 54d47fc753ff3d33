/*
 * Attached SelectionStart and SelectionLength properties keep a TextBox's caret position and
 * selection length in two-way sync with bound values. Values coming from a binding flow through
 * the change callbacks into CaretIndex and SelectionLength. Changes made by the user flow back
 * through the TextBox's SelectionChanged event, which is subscribed the first time either property
 * changes on that TextBox. A per-TextBox Updating flag stops each direction from feeding back into
 * the other while a write is in progress.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Control
{
    public static class TextBoxSelection
    {
        #region Methods

        #region SelectionStart
        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.RegisterAttached("SelectionStart", typeof(int), typeof(TextBoxSelection), new FrameworkPropertyMetadata(0, 
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionStartChanged));
        #endregion

        #region SelectionLength
        public static readonly DependencyProperty SelectionLengthProperty =
            DependencyProperty.RegisterAttached("SelectionLength", typeof(int), typeof(TextBoxSelection), new FrameworkPropertyMetadata(0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionLengthChanged));
        #endregion

        #region Hooked
        /// <summary>
        /// Marks a TextBox whose SelectionChanged handler is already attached, so the handler is
        /// subscribed only once per TextBox.
        /// </summary>
        private static readonly DependencyProperty HookedProperty =
            DependencyProperty.RegisterAttached("Hooked", typeof(bool), typeof(TextBoxSelection), new PropertyMetadata(false));
        #endregion

        #region Updating
        /// <summary>
        /// Set true around every write this class makes. Any callback or handler that finds it true
        /// returns at once.
        /// </summary>
        private static readonly DependencyProperty UpdatingProperty =
            DependencyProperty.RegisterAttached("Updating", typeof(bool), typeof(TextBoxSelection), new PropertyMetadata(false));
        #endregion

        public static int GetSelectionStart(DependencyObject element)
        {
            return (int)element.GetValue(SelectionStartProperty);
        }

        public static void SetSelectionStart(DependencyObject element, int value)
        {
            element.SetValue(SelectionStartProperty, value);
        }

        public static int GetSelectionLength(DependencyObject element)
        {
            return (int)element.GetValue(SelectionLengthProperty);
        }

        public static void SetSelectionLength(DependencyObject element, int value)
        {
            element.SetValue(SelectionLengthProperty, value);
        }

        private static void OnSelectionStartChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            if (!(element is TextBox textBox))
            {
                return;
            }

            // Hooking runs before the Updating check, so a TextBox gets its SelectionChanged
            // handler on its first change even if that change arrives during an update.
            EnsureHooked(textBox);

            if ((bool) textBox.GetValue(UpdatingProperty))
            {
                return;
            }

            var value = (int) args.NewValue;
            // Returns early when the caret is already at the requested index, so an existing
            // selection is not collapsed.
            if (textBox.CaretIndex == value)
            {
                return;
            }

            textBox.SetValue(UpdatingProperty, true);
            try
            {
                // Setting CaretIndex collapses the selection and raises SelectionChanged, which
                // the Updating flag suppresses. The collapsed length is then pushed to
                // SelectionLength with SetCurrentValue, which keeps any binding in place. Example:
                // binding SelectionStart to 5 and then SelectionLength to 3 puts the caret at 5,
                // reports length 0, then applies length 3.
                textBox.CaretIndex = value;
                textBox.SetCurrentValue(SelectionLengthProperty, textBox.SelectionLength);
            }
            finally
            {
                textBox.SetValue(UpdatingProperty, false);
            }
        }

        private static void OnSelectionLengthChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            if (!(element is TextBox textBox))
            {
                return;
            }

            EnsureHooked(textBox);

            if ((bool) textBox.GetValue(UpdatingProperty))
            {
                return;
            }

            var value = (int)args.NewValue;
            // Returns early when the length already matches, so no SelectionChanged round trip is
            // started.
            if (textBox.SelectionLength == value)
            {
                return;
            }

            textBox.SetValue(UpdatingProperty, true);
            try
            {
                textBox.SelectionLength = value;
            }
            finally
            {
                textBox.SetValue(UpdatingProperty, false);
            }
        }

        private static void EnsureHooked(TextBox textBox)
        {
            if ((bool) textBox.GetValue(HookedProperty))
            {
                return;
            }

            textBox.SetValue(HookedProperty, true);
            textBox.SelectionChanged += TextBox_SelectionChanged;
        }

        /// <summary>
        /// Copies the user's caret index and selection length into the attached properties with
        /// SetCurrentValue, so two-way bindings receive the new values without being replaced.
        /// </summary>
        private static void TextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }

            if ((bool) textBox.GetValue(UpdatingProperty))
            {
                return;
            }

            textBox.SetValue(UpdatingProperty, true);
            try
            {
                textBox.SetCurrentValue(SelectionStartProperty, textBox.CaretIndex);
                textBox.SetCurrentValue(SelectionLengthProperty, textBox.SelectionLength);
            }
            finally
            {
                textBox.SetValue(UpdatingProperty, false);
            }
        }
        #endregion
    }
}
