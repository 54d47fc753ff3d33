using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// TextBox whose SelectionStart and SelectionLength are dependency properties so they can be
    /// bound. They hide the base members; the getters return the live selection.
    /// </summary>
    public class TextBoxSelection : TextBox
    {
        #region Dependency Properties
        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register("SelectionStart", typeof(int), typeof(TextBoxSelection),
                new PropertyMetadata(0, new PropertyChangedCallback(OnSelectionStartChanged)));

        public static readonly DependencyProperty SelectionLengthProperty =
            DependencyProperty.Register("SelectionLength", typeof(int), typeof(TextBoxSelection),
                new PropertyMetadata(0, new PropertyChangedCallback(OnSelectionLengthChanged)));
        #endregion

        #region Constructors
        public TextBoxSelection()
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
            // Take focus and select the whole text
            Focus();
            SelectAll();

            base.OnInitialized(e);
        }

        /// <summary>
        /// Invoked when an unhandled System.Windows.Controls.Primitives.TextBoxBase.SelectionChanged
        /// routed event reaches this class in its route.
        /// </summary>
        /// <param name="e">
        /// The System.Windows.RoutedEventArgs that contains the event data.
        /// </param>
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            // Copies the user's selection into the dependency properties so bindings see it. The
            // change callbacks then find the live selection already matching and do nothing.
            this.SelectionStart = base.SelectionStart;
            this.SelectionLength = base.SelectionLength;
            base.OnSelectionChanged(e);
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
            base.OnKeyDown(e);
        }

        #endregion

        #region DP Methods
        /// <summary>
        /// Implements the method that is called whenever the value of the SelectionStart Dependency Property changes.
        /// </summary>
        /// <param name="d">TextBoxSelection whose SelectionStart property has changed.</param>
        /// <param name="e">Event data indicating the old value and the new value of the SelectionStart property.</param>
        private static void OnSelectionStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxSelection editableTextItem = (TextBoxSelection)d;

            // The getter reads the live selection, so this is false when the change came from the
            // text box itself.
            if (editableTextItem.SelectionStart != (int)e.NewValue)
            {
                editableTextItem.SelectionStart = (int)e.NewValue;
                // The length is clipped to the text after the new start. For example, with 10
                // characters, start 7 and length 5, this gives Select(7, 3).
                editableTextItem.Select((int)e.NewValue, Math.Max(0, Math.Min(editableTextItem.Text.Length - (int)e.NewValue, editableTextItem.SelectionLength)));
            }
        }

        /// <summary>
        /// Implements the method that is called whenever the value of the SelectionLength Dependency Property changes.
        /// </summary>
        /// <param name="d">TextBoxSelection whose SelectionLength property has changed.</param>
        /// <param name="e">Event data indicating the old value and the new value of the SelectionLength property.</param>
        private static void OnSelectionLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxSelection editableTextItem = (TextBoxSelection)d;

            if (editableTextItem.SelectionLength != (int)e.NewValue)
            {
                // Stores the length clipped to the text after the start. For example, with 10
                // characters, start 7 and requested length 5, the stored length is 3.
                editableTextItem.SelectionLength = Math.Min(editableTextItem.Text.Length - editableTextItem.SelectionStart, (int)e.NewValue);
                editableTextItem.Select(editableTextItem.SelectionStart, (int)e.NewValue);
            }
        }

        /// <summary>
        /// Where the text starts being selected
        /// </summary>
        public new int SelectionStart
        {
            get
            {
                // Returns the live text box selection, not the stored dependency property value.
                return base.SelectionStart;
            }
            set
            {
                // Goes through the dependency property so the change callback moves the actual
                // selection.
                this.SetValue(SelectionStartProperty, value);
            }
        }

        /// <summary>
        /// Length of text being selected
        /// </summary>
        public new int SelectionLength
        {
            get
            {
                return base.SelectionLength;
            }
            set
            {
                this.SetValue(SelectionLengthProperty, value);
            }
        }
        #endregion
    }
}
