using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// A self-contained numeric up-down control for WPF.
    /// </summary>
    /// <remarks>
    /// The control keeps its own text buffer. Complete numbers are committed while typing, and
    /// incomplete or invalid text is reverted when focus leaves the control.
    /// </remarks>
    [TemplatePart(Name = PartTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = PartIncreaseButton, Type = typeof(RepeatButton))]
    [TemplatePart(Name = PartDecreaseButton, Type = typeof(RepeatButton))]
    public class NumericUpDown : Control
    {
        private const string PartTextBox = "PART_TextBox";
        private const string PartIncreaseButton = "PART_IncreaseButton";
        private const string PartDecreaseButton = "PART_DecreaseButton";
        private const string PartWatermark = "PART_Watermark";

        /// <summary>
        /// The largest supported decimal-place count; decimal rounding accepts at most 28.
        /// </summary>
        private const int MaxDecimalPlaces = 28;

        private TextBox _textBox;
        private RepeatButton _increaseButton;
        private RepeatButton _decreaseButton;
        private TextBlock _watermark;

        /// <summary>The CLR numeric type of <see cref="Value"/>. Remembered so writes convert to it.</summary>
        private Type _valueType;

        /// <summary>True while this control rewrites its own buffer, so handlers ignore those writes.</summary>
        private bool _updatingText;

        /// <summary>True while the buffer holds input that has not been committed to Value.</summary>
        private bool _textDirty;

        /// <summary>True while a range correction writes Value back.</summary>
        private bool _writingBack;

        /// <summary>True while a commit wrote Value and wants the typed text left untouched.</summary>
        private bool _editingText;

        #region Dependency properties

        /// <summary>Identifies the <see cref="Value"/> dependency property.</summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value),
                typeof(object),
                typeof(NumericUpDown),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged,
                    CoerceValue));

        /// <summary>Identifies the <see cref="ValueChanged"/> routed event.</summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(ValueChanged),
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<object>),
                typeof(NumericUpDown));

        /// <summary>Identifies the <see cref="DecimalPlaces"/> dependency property.</summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register(
                nameof(DecimalPlaces),
                typeof(int),
                typeof(NumericUpDown),
                new PropertyMetadata(0, OnDecimalPlacesChanged, CoerceDecimalPlaces));

        /// <summary>Identifies the <see cref="Minimum"/> dependency property.</summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                nameof(Minimum),
                typeof(decimal?),
                typeof(NumericUpDown),
                new PropertyMetadata(null, OnRangeChanged));

        /// <summary>Identifies the <see cref="Maximum"/> dependency property.</summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                nameof(Maximum),
                typeof(decimal?),
                typeof(NumericUpDown),
                new PropertyMetadata(null, OnRangeChanged));

        /// <summary>Identifies the <see cref="Increment"/> dependency property.</summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register(
                nameof(Increment),
                typeof(decimal?),
                typeof(NumericUpDown),
                new PropertyMetadata(null, OnRangeChanged, CoerceIncrement));

        /// <summary>Identifies the <see cref="AllowNull"/> dependency property.</summary>
        public static readonly DependencyProperty AllowNullProperty =
            DependencyProperty.Register(
                nameof(AllowNull),
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(false));

        /// <summary>Identifies the <see cref="IsReadOnly"/> dependency property.</summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
                nameof(IsReadOnly),
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(false, OnEditableStateChanged));

        /// <summary>Identifies the <see cref="ShowButtons"/> dependency property.</summary>
        public static readonly DependencyProperty ShowButtonsProperty =
            DependencyProperty.Register(
                nameof(ShowButtons),
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(true));

        /// <summary>Identifies the <see cref="Watermark"/> dependency property.</summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(
                nameof(Watermark),
                typeof(string),
                typeof(NumericUpDown),
                new PropertyMetadata(null));

        /// <summary>Identifies the <see cref="TextAlignment"/> dependency property.</summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                nameof(TextAlignment),
                typeof(TextAlignment),
                typeof(NumericUpDown),
                new PropertyMetadata(TextAlignment.Right, OnTextAlignmentChanged));

        /// <summary>Identifies the <see cref="SelectAllOnFocus"/> dependency property.</summary>
        public static readonly DependencyProperty SelectAllOnFocusProperty =
            DependencyProperty.Register(
                nameof(SelectAllOnFocus),
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(true));

        /// <summary>Identifies the <see cref="InterceptArrowKeys"/> dependency property.</summary>
        public static readonly DependencyProperty InterceptArrowKeysProperty =
            DependencyProperty.Register(
                nameof(InterceptArrowKeys),
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(true));

        /// <summary>Identifies the <see cref="InterceptMouseWheel"/> dependency property.</summary>
        public static readonly DependencyProperty InterceptMouseWheelProperty =
            DependencyProperty.Register(
                nameof(InterceptMouseWheel),
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(true));

        /// <summary>
        /// Initializes the class-level metadata overrides.
        /// </summary>
        static NumericUpDown()
        {
            // The inner TextBox owns focus, not this control.
            FocusableProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(false));
            // Focus and tab stop go to the inner TextBox; Local navigation keeps the tab order
            // inside the control.
            IsTabStopProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(false));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(
                typeof(NumericUpDown),
                new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the current value. May be null when <see cref="AllowNull"/> is true.
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Occurs when <see cref="Value"/> changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>
        /// Gets or sets the maximum number of digits shown after the decimal separator.
        /// </summary>
        /// <remarks>
        /// Integer values never show a decimal separator. Zero with non-integer values shows only the
        /// significant fraction digits. Values are also rounded to this count when committed.
        /// </remarks>
        public int DecimalPlaces
        {
            get => (int)GetValue(DecimalPlacesProperty);
            set => SetValue(DecimalPlacesProperty, value);
        }

        /// <summary>
        /// Gets or sets the smallest allowed value. Null means unbounded below.
        /// </summary>
        public decimal? Minimum
        {
            get => (decimal?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>
        /// Gets or sets the largest allowed value. Null means unbounded above.
        /// </summary>
        public decimal? Maximum
        {
            get => (decimal?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Gets or sets the step applied by the up/down arrows. Null derives a step from
        /// <see cref="DecimalPlaces"/>.
        /// </summary>
        public decimal? Increment
        {
            get => (decimal?)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the value may be empty. Only applies when the bound property's
        /// type cannot be determined.
        /// </summary>
        public bool AllowNull
        {
            get => (bool)GetValue(AllowNullProperty);
            set => SetValue(AllowNullProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the text cannot be edited and the buttons are disabled.
        /// </summary>
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the increase/decrease buttons are shown.
        /// </summary>
        public bool ShowButtons
        {
            get => (bool)GetValue(ShowButtonsProperty);
            set => SetValue(ShowButtonsProperty, value);
        }

        /// <summary>
        /// Gets or sets placeholder text shown while the value is empty.
        /// </summary>
        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// Gets or sets how the number and watermark are aligned within the control.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the whole text is selected when the control gains focus.
        /// </summary>
        public bool SelectAllOnFocus
        {
            get => (bool)GetValue(SelectAllOnFocusProperty);
            set => SetValue(SelectAllOnFocusProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the up and down arrow keys change the value. When false they keep
        /// their normal caret behaviour.
        /// </summary>
        public bool InterceptArrowKeys
        {
            get => (bool)GetValue(InterceptArrowKeysProperty);
            set => SetValue(InterceptArrowKeysProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the mouse wheel changes the value while the control has focus.
        /// </summary>
        public bool InterceptMouseWheel
        {
            get => (bool)GetValue(InterceptMouseWheelProperty);
            set => SetValue(InterceptMouseWheelProperty, value);
        }

        #endregion

        #region Template

        /// <summary>
        /// Applies the control template and wires up the template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Detaching first unhooks handlers from the previous template's parts, so a
            // re-templated control does not handle events twice.
            DetachTemplate();
            base.OnApplyTemplate();

            _textBox = GetTemplateChild(PartTextBox) as TextBox;
            _increaseButton = GetTemplateChild(PartIncreaseButton) as RepeatButton;
            _decreaseButton = GetTemplateChild(PartDecreaseButton) as RepeatButton;
            _watermark = GetTemplateChild(PartWatermark) as TextBlock;

            AttachTemplate();
            UpdateWatermarkAlignment();
            // The buffer and buttons depend on parts that only exist from here, so both are
            // rebuilt after attaching.
            RefreshText();
            UpdateSpinButtons();
        }

        /// <summary>
        /// Steps the value with the mouse wheel while focus is inside the control.
        /// </summary>
        /// <param name="e">The mouse wheel event data.</param>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            // Only while focus is within, so scrolling a page over the control does not change
            // values by accident; one notch is one step whatever its size.
            if (e.Handled || !InterceptMouseWheel || IsReadOnly || !IsEnabled || !IsKeyboardFocusWithin || e.Delta == 0)
            {
                return;
            }

            Spin(e.Delta > 0 ? 1 : -1);
            e.Handled = true;
        }

        /// <summary>
        /// Refreshes the spin buttons when the enabled state changes.
        /// </summary>
        /// <param name="e">The property change data.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsEnabledProperty)
            {
                UpdateSpinButtons();
            }
        }

        /// <summary>
        /// Reacts to a new <see cref="Value"/>: corrects it to the range, refreshes the buffer and
        /// raises <see cref="ValueChanged"/>.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="e">The property change data.</param>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = (NumericUpDown)d;
            // Only numeric values update the remembered type; null or a string keeps the previous
            // one, so clearing the value does not forget that the target was, for example, an int.
            if (IsNumeric(e.NewValue))
            {
                control._valueType = e.NewValue.GetType();
            }

            // A correction writes Value again and is handled by that nested change.
            if (!control._writingBack && control.CorrectValue())
            {
                return;
            }

            // A commit while typing keeps the user's buffer; any other change, including
            // bound-source updates, reformats it.
            if (!control._editingText)
            {
                control.RefreshText();
            }

            control.UpdateSpinButtons();
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        /// <summary>
        /// Turns string values into decimals, or null when they do not parse.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="baseValue">The proposed value.</param>
        /// <returns>The coerced value.</returns>
        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            // Text that does not parse becomes null rather than an error, so a string source with
            // invalid text clears the value.
            if (baseValue is string text)
            {
                if (!TryParse(text, out decimal? parsed) || !parsed.HasValue)
                {
                    return null;
                }

                return parsed.Value;
            }

            return baseValue;
        }

        /// <summary>
        /// Clamps the current value to the range and, for integer targets, rounds it.
        /// </summary>
        /// <returns>True when a corrected value was written.</returns>
        private bool CorrectValue()
        {
            decimal? current = ToDecimal(Value);
            if (!current.HasValue)
            {
                return false;
            }

            decimal corrected = ClampToRange(current.Value);
            // Integer targets also drop fractions that came from outside, for example a bound
            // decimal 2.5 becomes 3 (midpoint away from zero).
            if (IsIntegerTarget(Value))
            {
                corrected = decimal.Round(corrected, 0, MidpointRounding.AwayFromZero);
            }

            // Returning false when nothing changes is what stops the write-back from recursing
            // forever.
            if (corrected == current.Value)
            {
                return false;
            }

            // Guards OnValueChanged from running CorrectValue again on the value this method is
            // writing.
            _writingBack = true;
            try
            {
                SetCurrentValue(ValueProperty, BoxValue(corrected));
            }
            finally
            {
                _writingBack = false;
            }

            return true;
        }

        /// <summary>
        /// Reformats the buffer when the decimal-place count changes.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="e">The property change data.</param>
        private static void OnDecimalPlacesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = (NumericUpDown)d;
            control.RefreshText();
            control.UpdateSpinButtons();
        }

        /// <summary>
        /// Keeps the decimal-place count between zero and <see cref="MaxDecimalPlaces"/>.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="baseValue">The proposed count.</param>
        /// <returns>The coerced count.</returns>
        private static object CoerceDecimalPlaces(DependencyObject d, object baseValue)
        {
            // Clamped to 0..28 because decimal.Round and the F format are used with this count,
            // and decimal.Round throws above 28.
            int places = (int)baseValue;
            if (places < 0)
            {
                return 0;
            }

            if (places > MaxDecimalPlaces)
            {
                return MaxDecimalPlaces;
            }

            return places;
        }

        /// <summary>
        /// Re-applies the range when a bound or the step changes.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="e">The property change data.</param>
        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = (NumericUpDown)d;
            // When a correction was written, the nested value change already updated the buttons.
            if (!control.CorrectValue())
            {
                control.UpdateSpinButtons();
            }
        }

        /// <summary>
        /// Treats a zero step as unset and makes negative steps positive.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="baseValue">The proposed step.</param>
        /// <returns>The coerced step.</returns>
        private static object CoerceIncrement(DependencyObject d, object baseValue)
        {
            if (baseValue == null)
            {
                return null;
            }

            decimal step = (decimal)baseValue;
            // Zero would make spinning a no-op, so it falls back to the derived step; the sign is
            // dropped because Spin supplies the direction.
            if (step == 0m)
            {
                return null;
            }

            return Math.Abs(step);
        }

        /// <summary>
        /// Refreshes the spin buttons when the read-only state changes.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="e">The property change data.</param>
        private static void OnEditableStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).UpdateSpinButtons();
        }

        /// <summary>
        /// Updates the watermark when the alignment changes.
        /// </summary>
        /// <param name="d">The control.</param>
        /// <param name="e">The property change data.</param>
        private static void OnTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).UpdateWatermarkAlignment();
        }

        /// <summary>
        /// Hooks up the handlers on the template parts.
        /// </summary>
        private void AttachTemplate()
        {
            if (_textBox != null)
            {
                _textBox.TextChanged += OnTextBoxTextChanged;
                _textBox.LostKeyboardFocus += OnTextBoxLostKeyboardFocus;
                _textBox.GotKeyboardFocus += OnTextBoxGotKeyboardFocus;
                _textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
                _textBox.PreviewTextInput += OnTextBoxPreviewTextInput;
                DataObject.AddPastingHandler(_textBox, OnTextBoxPasting);
                _textBox.InputScope = CreateNumericInputScope();
            }

            if (_increaseButton != null)
            {
                _increaseButton.Click += OnIncreaseClick;
            }

            if (_decreaseButton != null)
            {
                _decreaseButton.Click += OnDecreaseClick;
            }
        }

        /// <summary>
        /// Unhooks every handler this control registered.
        /// </summary>
        private void DetachTemplate()
        {
            if (_textBox != null)
            {
                _textBox.TextChanged -= OnTextBoxTextChanged;
                _textBox.LostKeyboardFocus -= OnTextBoxLostKeyboardFocus;
                _textBox.GotKeyboardFocus -= OnTextBoxGotKeyboardFocus;
                _textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
                _textBox.PreviewTextInput -= OnTextBoxPreviewTextInput;
                DataObject.RemovePastingHandler(_textBox, OnTextBoxPasting);
            }

            if (_increaseButton != null)
            {
                _increaseButton.Click -= OnIncreaseClick;
            }

            if (_decreaseButton != null)
            {
                _decreaseButton.Click -= OnDecreaseClick;
            }

            _textBox = null;
            _increaseButton = null;
            _decreaseButton = null;
            _watermark = null;
        }

        /// <summary>
        /// Handles text edits by parsing them and committing complete numbers immediately.
        /// </summary>
        /// <param name="sender">The text box.</param>
        /// <param name="e">The event data.</param>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_updatingText)
            {
                return;
            }

            // Every real user edit marks the buffer dirty before the attempt; text that does not
            // parse yet stays dirty and uncommitted until focus leaves.
            _textDirty = true;
            CommitEditedText();
        }

        /// <summary>
        /// Selects the full text when the editor gains keyboard focus, if asked to.
        /// </summary>
        /// <param name="sender">The text box.</param>
        /// <param name="e">The event data.</param>
        private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!SelectAllOnFocus || _textBox == null)
            {
                return;
            }

            // Defer so the click that set focus does not collapse the selection afterwards.
            _textBox.Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                SelectText);
        }

        /// <summary>
        /// Selects the whole text if the editor still has focus.
        /// </summary>
        private void SelectText()
        {
            // Focus may have moved on before the deferred call runs.
            if (_textBox != null && _textBox.IsKeyboardFocused)
            {
                _textBox.SelectAll();
            }
        }

        /// <summary>
        /// Commits the buffer, or returns invalid text to the last valid number.
        /// </summary>
        /// <param name="sender">The text box.</param>
        /// <param name="e">The event data.</param>
        private void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText();
        }

        /// <summary>
        /// Handles space, up/down arrows, Enter and Escape.
        /// </summary>
        /// <param name="sender">The text box.</param>
        /// <param name="e">The key event data.</param>
        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is always consumed so the TextBox never inserts it raw; it becomes a group
            // separator only when the culture's separator is whitespace and IsValidInsertion
            // accepts it.
            if (e.Key == Key.Space && (Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == 0)
            {
                if (!IsReadOnly && IsEnabled)
                {
                    TryAcceptText(NormalizeInsertedText(" "), true, false, out _);
                }

                e.Handled = true;
                return;
            }

            if (e.Key == Key.Return)
            {
                CommitText();
                e.Handled = true;
                return;
            }

            // Escape is left unhandled when nothing was edited, so it can still reach parent
            // handlers such as a dialog's cancel.
            if (e.Key == Key.Escape)
            {
                if (_textDirty)
                {
                    _textDirty = false;
                    RefreshText();
                    e.Handled = true;
                }

                return;
            }

            // Enter and Escape above still work when read-only; only spinning is blocked here.
            if (!InterceptArrowKeys || IsReadOnly || !IsEnabled)
            {
                return;
            }

            if (e.Key == Key.Up)
            {
                Spin(1);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Down)
            {
                Spin(-1);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rejects typed characters that cannot contribute to a number.
        /// </summary>
        /// <param name="sender">The text box.</param>
        /// <param name="e">The text composition event data.</param>
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsReadOnly || !IsEnabled)
            {
                e.Handled = true;
                return;
            }

            string input = e.Text ?? string.Empty;
            // Multi-character input with a digit is treated like a paste (for example an IME
            // composition) and must form a complete number at once.
            bool complete = input.Length > 1 && ContainsDigit(input);
            string normalized = complete ? NormalizePastedText(input) : NormalizeInsertedText(input);
            // If normalization changed the input, it is inserted here and the original event is
            // cancelled; unchanged input is let through for the TextBox to insert itself.
            if (!TryAcceptText(normalized, !string.Equals(normalized, input, StringComparison.Ordinal), complete, out bool inserted) || inserted)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Cleans or rejects pasted text before the text box can receive it.
        /// </summary>
        /// <param name="sender">The text box.</param>
        /// <param name="e">The paste command data.</param>
        private void OnTextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (_textBox == null || IsReadOnly || !IsEnabled || !TryReadClipboardText(e.DataObject, out string pasted))
            {
                e.CancelCommand();
                return;
            }

            string normalized = NormalizePastedText(pasted);
            // Non-empty text that normalizes to nothing, such as bare line breaks, is refused
            // rather than clearing the selection.
            if (normalized.Length == 0 && pasted.Length != 0)
            {
                e.CancelCommand();
                return;
            }

            // A changed or non-text paste is inserted manually and the original command cancelled,
            // so the TextBox never receives the raw clipboard content.
            bool changeFormat =
                !(e.FormatToApply == DataFormats.Text ||
                    e.FormatToApply == DataFormats.UnicodeText ||
                    e.FormatToApply == DataFormats.OemText) ||
                !string.Equals(normalized, pasted, StringComparison.Ordinal);
            if (!TryAcceptText(normalized, changeFormat, true, out bool inserted))
            {
                e.CancelCommand();
                return;
            }

            if (inserted)
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Tests and optionally inserts text through one numeric input path.
        /// </summary>
        /// <param name="normalized">The normalized text to test or insert.</param>
        /// <param name="insert">Whether to insert the accepted text.</param>
        /// <param name="requireCompleteNumber">Whether a newly typed number must parse immediately.</param>
        /// <param name="inserted">Receives whether insertion took place.</param>
        /// <returns>True when the text is acceptable.</returns>
        private bool TryAcceptText(string normalized, bool insert, bool requireCompleteNumber, out bool inserted)
        {
            inserted = false;
            normalized = normalized ?? string.Empty;
            if (!IsValidInsertion(normalized, requireCompleteNumber))
            {
                return false;
            }

            if (!insert)
            {
                return true;
            }

            ReplaceSelection(normalized);
            inserted = true;
            return true;
        }

        /// <summary>
        /// Steps by one and commits the result.
        /// </summary>
        /// <param name="sender">The increase button.</param>
        /// <param name="e">The event data.</param>
        private void OnIncreaseClick(object sender, RoutedEventArgs e)
        {
            Spin(1);
        }

        /// <summary>
        /// Steps by minus one and commits the result.
        /// </summary>
        /// <param name="sender">The decrease button.</param>
        /// <param name="e">The event data.</param>
        private void OnDecreaseClick(object sender, RoutedEventArgs e)
        {
            Spin(-1);
        }

        /// <summary>
        /// Moves the value by a whole number of steps, starting from what is currently on screen.
        /// </summary>
        /// <param name="direction">Positive to increase, negative to decrease.</param>
        private void Spin(int direction)
        {
            if (IsReadOnly || !IsEnabled || direction == 0)
            {
                return;
            }

            // Spin from the typed text when there is any, otherwise from the bound value.
            decimal? current;
            // A dirty buffer may differ from Value (for example an uncommitted partial edit), so
            // spinning starts from what the user sees; unparseable text makes the spin do nothing
            // rather than jump from the old value.
            if (_textDirty && _textBox != null)
            {
                if (!TryParse(_textBox.Text, out decimal? parsed))
                {
                    return;
                }

                current = parsed;
            }
            else
            {
                current = ToDecimal(Value);
            }

            // With no current value the first step starts from zero, so Up on an empty control
            // gives one step, for example 1 or 0.01.
            decimal next = current.HasValue
                ? Add(current.Value, direction * GetStep())
                : direction * GetStep();
            CommitNumeric(next);
        }

        /// <summary>
        /// Writes a parseable buffer to <see cref="Value"/> without rewriting the buffer.
        /// </summary>
        private void CommitEditedText()
        {
            if (_textBox == null || IsReadOnly || !IsEnabled)
            {
                return;
            }

            if (!TryParse(_textBox.Text, out decimal? number))
            {
                return;
            }

            // An empty buffer on a non-nullable target is left as typed while editing;
            // CommitNumeric restores the value once the edit ends.
            if (number == null && !CanCommitNull())
            {
                return;
            }

            CommitNumeric(number, false);
        }

        /// <summary>
        /// Normalizes the edit buffer and writes it to <see cref="Value"/>.
        /// </summary>
        private void CommitText()
        {
            // Only user edits are committed; a clean buffer already matches Value.
            if (!_textDirty || _textBox == null)
            {
                return;
            }

            // Invalid text on Enter or focus loss returns to the last valid value instead of
            // committing.
            if (!TryParse(_textBox.Text, out decimal? number))
            {
                _textDirty = false;
                RefreshText();
                return;
            }

            CommitNumeric(number);
        }

        /// <summary>
        /// Writes a parsed number to <see cref="Value"/> with range, decimal and type rules applied,
        /// selecting and formatting the result for the value the control now holds.
        /// </summary>
        /// <param name="number">The parsed number, or null for an empty edit.</param>
        private void CommitNumeric(decimal? number)
        {
            CommitNumeric(number, true);
        }

        /// <summary>
        /// Writes a parsed number to <see cref="Value"/> with range, decimal and type rules applied.
        /// </summary>
        /// <param name="number">The parsed number, or null for an empty edit.</param>
        /// <param name="formatText">
        /// True formats the stored value back into the buffer. False keeps the typed buffer so
        /// committing while typing does not move the caret.
        /// </param>
        private void CommitNumeric(decimal? number, bool formatText)
        {
            if (number == null)
            {
                if (!CanCommitNull())
                {
                    // Reformats only at the end of an edit; while typing, an empty box would
                    // otherwise snap back under the user's hands.
                    if (formatText)
                    {
                        _textDirty = false;
                        RefreshText();
                    }

                    return;
                }

                WriteValue(null, formatText);
                return;
            }

            // Round first, then clamp: with DecimalPlaces 2 and Maximum 9.999, 10.004 rounds to
            // 10.00, clamps to 9.999, and the second round gives 10.00 again, so the second clamp
            // is what finally yields 9.999.
            decimal rounded = RoundForCommit(number.Value);
            rounded = ClampToRange(rounded);

            // Re-round after clamping so a range bound with more fraction digits than
            // DecimalPlaces does not bring an unrounded value back in.
            rounded = RoundForCommit(rounded);
            // A bound with more fraction digits than DecimalPlaces can still leave an unrounded
            // value here; the bound wins over the place count.
            rounded = ClampToRange(rounded);

            object boxed = BoxValue(rounded);

            // The typed text may only stay when the stored value reads back as the typed number.
            decimal? parsedBack = ToDecimal(boxed);
            // The typed text may stay only if it still reads as the stored value; rounding,
            // clamping or type conversion (for example 2.345 with two places becoming 2.35) forces
            // a reformat so the buffer never shows a number other than Value.
            if (!formatText && (!parsedBack.HasValue || parsedBack.Value != number.Value))
            {
                formatText = true;
            }

            WriteValue(boxed, formatText);
        }

        /// <summary>
        /// Writes a committed value and decides whether the buffer is rewritten to show it.
        /// </summary>
        /// <param name="boxed">The value to write, or null.</param>
        /// <param name="formatText">True to rewrite the buffer, false to leave the typed text.</param>
        private void WriteValue(object boxed, bool formatText)
        {
            // Set before the write so the nested OnValueChanged skips RefreshText and leaves the
            // caret where the user is typing; the finally resets it even if a handler throws.
            _editingText = !formatText;
            try
            {
                SetCurrentValue(ValueProperty, boxed);
            }
            finally
            {
                _editingText = false;
            }

            // A typed-but-kept buffer stays dirty, so leaving focus or pressing Enter still
            // reformats it through CommitText.
            if (!formatText)
            {
                _textDirty = true;
                return;
            }

            _textDirty = false;
            RefreshText();
        }

        /// <summary>
        /// Rounds a value to the number of decimal places this control commits.
        /// </summary>
        /// <param name="value">The value to round.</param>
        /// <returns>The rounded value.</returns>
        private decimal RoundForCommit(decimal value)
        {
            // Uses the resolved target type, not the current Value, so an empty control bound to
            // an int property still rounds to whole numbers.
            if (IsIntegerTarget(null))
            {
                return decimal.Round(value, 0, MidpointRounding.AwayFromZero);
            }

            // DecimalPlaces 0 on a non-integer target means no rounding at all, not rounding to
            // whole numbers.
            if (DecimalPlaces > 0)
            {
                return decimal.Round(value, DecimalPlaces, MidpointRounding.AwayFromZero);
            }

            return value;
        }

        /// <summary>
        /// Rewrites the buffer from <see cref="Value"/>.
        /// </summary>
        private void RefreshText()
        {
            if (_textBox == null)
            {
                return;
            }

            decimal? number = ToDecimal(Value);
            string text = number.HasValue ? FormatNumber(number.Value) : string.Empty;

            // Equal text is not rewritten, so the caret and selection stay in place and no
            // TextChanged fires.
            if (_textBox.Text == text)
            {
                _textDirty = false;
                return;
            }

            // Prevents this write from being treated as user input and committed again by
            // OnTextBoxTextChanged.
            _updatingText = true;
            try
            {
                _textBox.Text = text;

                // Committing while still focused leaves the caret at the old offset, which now
                // points into different digits. A full selection keeps "wholly selected" intact.
                if (_textBox.IsKeyboardFocused)
                {
                    _textBox.SelectAll();
                }
            }
            finally
            {
                _updatingText = false;
                // Reset in finally so a throwing TextChanged handler cannot leave the control
                // ignoring later edits.
                _textDirty = false;
            }
        }

        /// <summary>
        /// Formats a value for the edit buffer.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>The formatted text.</returns>
        private string FormatNumber(decimal value)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (IsIntegerTarget(Value))
            {
                // Integer targets are rounded again here so a fractional decimal never appears in
                // the box for an int target.
                return decimal.Round(value, 0, MidpointRounding.AwayFromZero).ToString("0", culture);
            }

            if (DecimalPlaces > 0)
            {
                // F pads with zeros to a fixed width, for example 2.5 with 3 places shows 2.500.
                return value.ToString("F" + DecimalPlaces.ToString(CultureInfo.InvariantCulture), culture);
            }

            // With DecimalPlaces 0 on a non-integer target, up to 29 fraction digits are shown and
            // trailing zeros dropped, so 2.50 shows 2.5.
            return value.ToString("0.#############################", culture);
        }

        /// <summary>
        /// Enables each spin button only when there is room to move in its direction.
        /// </summary>
        private void UpdateSpinButtons()
        {
            if (_increaseButton == null || _decreaseButton == null)
            {
                return;
            }

            bool editable = IsEnabled && !IsReadOnly;
            _increaseButton.IsEnabled = editable && CanChangeBy(1);
            _decreaseButton.IsEnabled = editable && CanChangeBy(-1);
        }

        /// <summary>
        /// Tests whether the value can move in a direction without hitting a bound.
        /// </summary>
        /// <param name="direction">Positive to increase, negative to decrease.</param>
        /// <returns>True when the value can move that way.</returns>
        private bool CanChangeBy(int direction)
        {
            decimal? current = ToDecimal(Value);
            // With no value a spin starts from zero plus one step, so both directions are
            // available.
            if (current == null)
            {
                return true;
            }

            // Mirrors the commit path (round, then clamp) so a button is disabled exactly when
            // pressing it would leave the value unchanged, for example at Maximum.
            decimal next = ClampToRange(RoundForCommit(Add(current.Value, direction * GetStep())));
            return next != current.Value;
        }

        /// <summary>
        /// Mirrors <see cref="TextAlignment"/> into the watermark column.
        /// </summary>
        private void UpdateWatermarkAlignment()
        {
            if (_watermark == null)
            {
                return;
            }

            switch (TextAlignment)
            {
                case TextAlignment.Left:
                    _watermark.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case TextAlignment.Center:
                    _watermark.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                default:
                    _watermark.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
            }
        }

        /// <summary>
        /// Derives the arrow-key step when <see cref="Increment"/> is unset.
        /// </summary>
        /// <returns>One for integer values, otherwise one unit of the last place.</returns>
        private decimal GetStep()
        {
            if (Increment != null)
            {
                return Increment.Value;
            }

            // An integer target ignores DecimalPlaces: DecimalPlaces 2 on an int still steps by 1,
            // while on a decimal it steps by 0.01.
            if (IsIntegerTarget(Value) || DecimalPlaces <= 0)
            {
                return 1m;
            }

            decimal step = 1m;
            // Repeated division keeps the result exact in decimal; for 3 places the step is 0.001.
            for (int i = 0; i < DecimalPlaces; i++)
            {
                step /= 10m;
            }

            return step;
        }

        #endregion

        #region Value conversion

        /// <summary>
        /// Constrains a committed value to the configured range.
        /// </summary>
        /// <param name="value">The value to constrain.</param>
        /// <returns><paramref name="value"/> clamped into the range.</returns>
        private decimal ClampToRange(decimal value)
        {
            if (Minimum is decimal minimum && value < minimum)
            {
                value = minimum;
            }

            if (Maximum is decimal maximum && value > maximum)
            {
                value = maximum;
            }

            return value;
        }

        /// <summary>
        /// Tests whether an empty value can be written.
        /// </summary>
        /// <returns>True when an empty value is permitted.</returns>
        private bool CanCommitNull()
        {
            if (TryReadBindingType(out Type bound))
            {
                // Reference types and Nullable<T> can hold null; a plain value-type property such
                // as int cannot, so an empty edit is not committed there.
                return !bound.IsValueType || Nullable.GetUnderlyingType(bound) != null;
            }

            // AllowNull only decides when no binding type could be read.
            return AllowNull;
        }

        /// <summary>
        /// Boxes a decimal as the CLR type the consumer expects: the bound property's own type.
        /// </summary>
        /// <param name="value">The value to box.</param>
        /// <returns>The boxed value.</returns>
        private object BoxValue(decimal value)
        {
            // With a converter the target type is unknown here, so the raw decimal is handed to
            // the converter unchanged.
            if (HasBindingConverter())
            {
                // The converter performs the conversion itself.
                return value;
            }

            Type type = GetUnderlying(ResolveTargetType(null));
            // Saturates to the integer type's limits first, so 300 written to a byte property
            // becomes 255 instead of overflowing to null.
            value = ClampToType(value, type);

            object boxed = ConvertTo(value, type);
            // A failed conversion returns null, which leaves the remembered type unchanged.
            if (boxed != null && IsNumeric(boxed))
            {
                // Remember the type actually written for later conversions.
                _valueType = boxed.GetType();
            }

            return boxed;
        }

        /// <summary>
        /// Picks the CLR type to write: the bound property's type first, then the incoming value's,
        /// then carry-over of the last written type, then the control's own bootstrap type.
        /// </summary>
        /// <param name="incoming">The incoming boxed value, or null.</param>
        /// <returns>The type to write.</returns>
        private Type ResolveTargetType(object incoming)
        {
            if (TryReadBindingType(out Type bound))
            {
                return bound;
            }

            // The order matters: the bound property's type wins over everything, so an int
            // property keeps receiving int even if a decimal was written earlier.
            if (IsNumeric(incoming))
            {
                return incoming.GetType();
            }

            if (_valueType != null)
            {
                return _valueType;
            }

            if (IsNumeric(Value))
            {
                return Value.GetType();
            }

            // The final fallback when nothing is known; AllowNull only affects nullability, and
            // GetUnderlying unwraps it anyway.
            return AllowNull ? typeof(decimal?) : typeof(decimal);
        }

        /// <summary>
        /// Tests whether the value being written is an integer type.
        /// </summary>
        /// <param name="incoming">The incoming boxed value, or null.</param>
        /// <returns>True when the resolved type is integral.</returns>
        private bool IsIntegerTarget(object incoming)
        {
            return IsIntegerType(GetUnderlying(ResolveTargetType(incoming)));
        }

        /// <summary>
        /// Reads the CLR property type a binding on <see cref="Value"/> resolves to.
        /// </summary>
        /// <param name="propertyType">Receives the property's type when found.</param>
        /// <returns>True when a simple binding with a resolvable type is present.</returns>
        private bool TryReadBindingType(out Type propertyType)
        {
            propertyType = null;

            BindingExpression expression = BindingOperations.GetBindingExpression(this, ValueProperty);
            if (expression == null)
            {
                return false;
            }

            Binding binding = expression.ParentBinding;
            // A converter hides the real source type, so the property type is not trusted; callers
            // fall back to the other type sources.
            if (binding != null && binding.Converter != null)
            {
                return false;
            }

            object source = expression.ResolvedSource;
            string propertyName = expression.ResolvedSourcePropertyName;

            if (source == null || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            PropertyInfo property;
            try
            {
                property = source.GetType().GetProperty(
                    propertyName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
            catch (AmbiguousMatchException)
            {
                return false;
            }

            if (property == null)
            {
                return false;
            }

            propertyType = property.PropertyType;
            return true;
        }

        /// <summary>
        /// Tests whether the Value binding uses a converter.
        /// </summary>
        /// <returns>True when a converter is present.</returns>
        private bool HasBindingConverter()
        {
            Binding binding = BindingOperations.GetBinding(this, ValueProperty);
            return binding != null && binding.Converter != null;
        }

        /// <summary>
        /// Converts a decimal to the requested CLR type, returning null on failure.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="type">The target type.</param>
        /// <returns>The converted value, or null.</returns>
        private object ConvertTo(decimal value, Type type)
        {
            value = ClampToType(value, type);
            try
            {
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Byte: return (byte)value;
                    case TypeCode.SByte: return (sbyte)value;
                    case TypeCode.Int16: return (short)value;
                    case TypeCode.UInt16: return (ushort)value;
                    case TypeCode.Int32: return (int)value;
                    case TypeCode.UInt32: return (uint)value;
                    case TypeCode.Int64: return (long)value;
                    case TypeCode.UInt64: return (ulong)value;
                    case TypeCode.Single: return (float)value;
                    case TypeCode.Double: return (double)value;
                    case TypeCode.Decimal: return value;
                    case TypeCode.String: return FormatNumber(value);
                    default: return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                }
            }
            catch (OverflowException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Clamps a decimal into the representable range of an integer type.
        /// </summary>
        /// <param name="value">The value to clamp.</param>
        /// <param name="type">The target type.</param>
        /// <returns>The clamped value.</returns>
        private static decimal ClampToType(decimal value, Type type)
        {
            decimal min;
            decimal max;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: min = byte.MinValue; max = byte.MaxValue; break;
                case TypeCode.SByte: min = sbyte.MinValue; max = sbyte.MaxValue; break;
                case TypeCode.Int16: min = short.MinValue; max = short.MaxValue; break;
                case TypeCode.UInt16: min = ushort.MinValue; max = ushort.MaxValue; break;
                case TypeCode.Int32: min = int.MinValue; max = int.MaxValue; break;
                case TypeCode.UInt32: min = uint.MinValue; max = uint.MaxValue; break;
                case TypeCode.Int64: min = long.MinValue; max = long.MaxValue; break;
                case TypeCode.UInt64: min = ulong.MinValue; max = ulong.MaxValue; break;
                default: return value;
            }

            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }

        /// <summary>
        /// Unwraps a nullable type to its underlying type.
        /// </summary>
        /// <param name="type">The type to unwrap, or null.</param>
        /// <returns>The underlying type.</returns>
        private static Type GetUnderlying(Type type)
        {
            if (type == null)
            {
                return typeof(decimal);
            }

            return Nullable.GetUnderlyingType(type) ?? type;
        }

        /// <summary>
        /// Tests whether a type is an integer numeric type.
        /// </summary>
        /// <param name="type">The type to test.</param>
        /// <returns>True for the BCL integer types.</returns>
        private static bool IsIntegerType(Type type)
        {
            TypeCode code = Type.GetTypeCode(type);
            return code == TypeCode.Byte || code == TypeCode.SByte || code == TypeCode.Int16 ||
                   code == TypeCode.UInt16 || code == TypeCode.Int32 || code == TypeCode.UInt32 ||
                   code == TypeCode.Int64 || code == TypeCode.UInt64;
        }

        /// <summary>
        /// Tests whether a value is a boxed numeric type.
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <returns>True when <paramref name="value"/> is numeric.</returns>
        private static bool IsNumeric(object value)
        {
            if (value == null)
            {
                return false;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts a boxed numeric value to <see cref="decimal"/>, or null when it is not one.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The decimal value, or null.</returns>
        private static decimal? ToDecimal(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is decimal)
            {
                return (decimal)value;
            }

            if (value is string)
            {
                return TryParse((string)value, out decimal? parsed) ? parsed : null;
            }

            if (!IsNumeric(value))
            {
                return null;
            }

            try
            {
                return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses text as a number in the current culture.
        /// </summary>
        /// <param name="text">The text to parse.</param>
        /// <param name="number">The parsed number. Null for empty text.</param>
        /// <returns>True when the text is a valid number or empty.</returns>
        private static bool TryParse(string text, out decimal? number)
        {
            number = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal parsed))
            {
                return false;
            }

            number = parsed;
            return true;
        }

        #endregion

        #region Input filtering

        /// <summary>
        /// Normalizes a single typed keypress or composition string.
        /// </summary>
        /// <param name="input">The raw typed string.</param>
        /// <returns>The normalized fragment to test and insert.</returns>
        private string NormalizeInsertedText(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            if (IsNegativeSignInput(input, format))
            {
                return format.NegativeSign;
            }

            if (IsDecimalSeparatorInput(input, format))
            {
                // With no fraction digits allowed the raw key is passed on unchanged and rejected
                // by the partial-number check.
                return GetMaxFractionDigits() > 0 ? format.NumberDecimalSeparator : input;
            }

            // Only a single typed whitespace is mapped; it becomes the culture's whitespace
            // grouping mark, for example a no-break space.
            if (input.Length == 1 && char.IsWhiteSpace(input[0]) && IsWhitespaceSeparator(format.NumberGroupSeparator))
            {
                return format.NumberGroupSeparator;
            }

            return input;
        }

        /// <summary>
        /// Cleans pasted text before the usual mutation/value validation path runs.
        /// </summary>
        /// <param name="text">The raw pasted text.</param>
        /// <returns>The normalized pasted fragment.</returns>
        private string NormalizePastedText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            string normalized = text.Replace("\0", string.Empty)
                .Replace("\r", string.Empty)
                .Replace("\n", string.Empty)
                .Trim();
            // Digit-free text such as a lone minus is handled like a keypress.
            if (!ContainsDigit(normalized))
            {
                return NormalizeInsertedText(normalized);
            }

            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            // Whitespace is kept as typed when the group separator is not whitespace, so parsing
            // rejects it.
            if (!IsWhitespaceSeparator(format.NumberGroupSeparator))
            {
                return normalized;
            }

            StringBuilder builder = new StringBuilder(normalized.Length);
            for (int i = 0; i < normalized.Length; i++)
            {
                if (!char.IsWhiteSpace(normalized[i]))
                {
                    builder.Append(normalized[i]);
                    continue;
                }

                int whitespaceEnd = i;
                while (whitespaceEnd < normalized.Length && char.IsWhiteSpace(normalized[whitespaceEnd]))
                {
                    whitespaceEnd++;
                }

                // Whitespace runs between digits become one group separator and all other
                // whitespace is dropped, so "1 234 567" pastes as the culture's grouped number and
                // "12 ." loses the space.
                bool digitBefore = builder.Length > 0 && builder[builder.Length - 1] >= '0' && builder[builder.Length - 1] <= '9';
                bool digitAfter = whitespaceEnd < normalized.Length && normalized[whitespaceEnd] >= '0' && normalized[whitespaceEnd] <= '9';
                if (digitBefore && digitAfter)
                {
                    builder.Append(format.NumberGroupSeparator);
                }

                i = whitespaceEnd - 1;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Tests whether an insertion leaves the buffer a well-formed partial number.
        /// </summary>
        /// <param name="insertion">The inserted text.</param>
        /// <param name="requireCompleteNumber">Whether a complete number is required.</param>
        /// <returns>True when the proposed buffer is valid.</returns>
        private bool IsValidInsertion(string insertion, bool requireCompleteNumber)
        {
            if (_textBox == null)
            {
                return false;
            }

            string proposed = BuildProposedText(insertion ?? string.Empty);
            if (!IsValidPartialNumber(proposed))
            {
                return false;
            }

            // Partial input such as a lone sign or separator is allowed even when a complete
            // number is otherwise required.
            if (!requireCompleteNumber || !ContainsDigit(insertion))
            {
                return true;
            }

            return TryParse(proposed, out decimal? ignored) && ignored != null;
        }

        /// <summary>
        /// Replaces the current text-box selection with normalized input.
        /// </summary>
        /// <param name="insertion">The normalized text to insert.</param>
        private void ReplaceSelection(string insertion)
        {
            if (_textBox == null)
            {
                return;
            }

            _textBox.SelectedText = insertion ?? string.Empty;
            _textBox.Select(_textBox.SelectionStart + _textBox.SelectionLength, 0);
        }

        /// <summary>
        /// Builds the text the buffer would hold after an insertion, taking the typed characters instead
        /// of any selection.
        /// </summary>
        /// <param name="insertion">The inserted string; may be empty (deletion).</param>
        /// <returns>The buffer after the insert.</returns>
        private string BuildProposedText(string insertion)
        {
            string text = _textBox.Text ?? string.Empty;
            int start = _textBox.SelectionStart;
            // Selection values are clamped so Substring cannot throw if they are stale.
            if (start < 0 || start > text.Length)
            {
                start = start < 0 ? 0 : text.Length;
            }

            int length = _textBox.SelectionLength;
            if (length < 0)
            {
                length = 0;
            }

            if (start + length > text.Length)
            {
                length = text.Length - start;
            }

            return text.Substring(0, start) + insertion + text.Substring(start + length);
        }

        /// <summary>
        /// Tests whether text is a valid, possibly incomplete, decimal number.
        /// </summary>
        /// <param name="text">The text to test.</param>
        /// <returns>True when the text can still become a valid number.</returns>
        private bool IsValidPartialNumber(string text)
        {
            if (text == null)
            {
                return false;
            }

            if (text.Length == 0)
            {
                return true;
            }

            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            if (!TryReadSignPrefix(text, format, out int index, out bool negative, out bool openParen))
            {
                return false;
            }

            StringBuilder digits = new StringBuilder();
            if (negative)
            {
                digits.Append('-');
            }

            int maxFractionDigits = GetMaxFractionDigits();
            bool digitSeen = false;
            bool pointSeen = false;
            bool groupPending = false;
            int fractionDigits = 0;

            while (index < text.Length)
            {
                // The decimal separator is tested before the group separator because some cultures
                // use the same character shapes; it is allowed once and only when fractions are
                // permitted.
                if (!pointSeen && maxFractionDigits > 0 &&
                    Consume(text, index, format.NumberDecimalSeparator, out int next))
                {
                    pointSeen = true;
                    groupPending = false;
                    digits.Append('.');
                    index = next;
                    continue;
                }

                if (!pointSeen && TryConsumeGroupSeparator(text, index, format, out next))
                {
                    // A grouping mark may only follow a digit, with no repeats.
                    if (!digitSeen || groupPending)
                    {
                        return false;
                    }

                    groupPending = true;
                    index = next;
                    continue;
                }

                // The first non-digit ends the number part; whatever remains must be a well-formed
                // trailing sign.
                if (text[index] < '0' || text[index] > '9')
                {
                    break;
                }

                if (pointSeen)
                {
                    fractionDigits++;
                    // Excess fraction digits are refused while typing rather than rounded later,
                    // for example a third digit with DecimalPlaces 2.
                    if (fractionDigits > maxFractionDigits)
                    {
                        return false;
                    }
                }

                digitSeen = true;
                groupPending = false;
                digits.Append(text[index]);
                index++;
            }

            bool trailingMinus = false;
            if (index < text.Length &&
                !TryReadSignSuffix(text, index, format, negative, openParen, out trailingMinus))
            {
                return false;
            }

            if (trailingMinus)
            {
                if (!AllowsNegative())
                {
                    return false;
                }

                if (digits.Length == 0 || digits[0] != '-')
                {
                    digits.Insert(0, '-');
                }
            }

            // A sign or separator without digits is still a valid start.
            if (!digitSeen)
            {
                return true;
            }

            string numeric = digits.ToString();
            // A trailing point such as "12." is a valid intermediate state; it is dropped before
            // the invariant parse.
            if (numeric.EndsWith(".", StringComparison.Ordinal))
            {
                numeric = numeric.Substring(0, numeric.Length - 1);
            }

            if (numeric.Length == 0 || numeric == "-")
            {
                return true;
            }

            const NumberStyles Style = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
            // The collected digits are rebuilt with an invariant point and minus, so this catches
            // values beyond decimal's range.
            return decimal.TryParse(numeric, Style, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// Consumes an optional leading sign and reports the sign forms that were used.
        /// </summary>
        /// <param name="text">The text being scanned.</param>
        /// <param name="format">The current culture number format.</param>
        /// <param name="index">Receives the index where digit scanning resumes.</param>
        /// <param name="negative">Receives whether the number is negative.</param>
        /// <param name="openParen">Receives whether the negative sign is an open parenthesis.</param>
        /// <returns>True when the leading sign, if any, is well formed.</returns>
        private bool TryReadSignPrefix(string text, NumberFormatInfo format, out int index, out bool negative, out bool openParen)
        {
            index = 0;
            negative = false;
            openParen = false;

            // Pattern 0 is "(n)": the whole number may be wrapped in parentheses.
            if (format.NumberNegativePattern == 0 && text[0] == '(')
            {
                if (!AllowsNegative())
                {
                    return false;
                }

                openParen = true;
                negative = true;
                index = 1;
                return true;
            }

            // A leading negative sign, followed by a space for pattern 2 ("- n").
            if (Consume(text, 0, format.NegativeSign, out int next))
            {
                if (!AllowsNegative())
                {
                    return false;
                }

                negative = true;
                index = next;
                if (format.NumberNegativePattern == 2 && index < text.Length && text[index] == ' ')
                {
                    index++;
                }

                return true;
            }

            // A leading positive sign is accepted and skipped.
            if (!string.IsNullOrEmpty(format.PositiveSign) &&
                Consume(text, 0, format.PositiveSign, out next))
            {
                index = next;
            }

            return true;
        }

        /// <summary>
        /// Consumes a closing parenthesis or a trailing negative sign for the patterns that use one.
        /// </summary>
        /// <param name="text">The text being scanned.</param>
        /// <param name="index">The index to continue from.</param>
        /// <param name="format">The current culture number format.</param>
        /// <param name="negative">Whether a negative prefix was already seen.</param>
        /// <param name="openParen">Whether the prefix was an open parenthesis.</param>
        /// <param name="trailingSigned">Receives whether a trailing sign was consumed.</param>
        /// <returns>True when anything left over is a well-formed trailing sign.</returns>
        private static bool TryReadSignSuffix(string text, int index, NumberFormatInfo format, bool negative, bool openParen, out bool trailingSigned)
        {
            trailingSigned = false;

            if (openParen)
            {
                // A closing parenthesis must be the very last character; an unclosed "(12" ends
                // scanning earlier and is accepted as partial.
                return index == text.Length - 1 && text[index] == ')';
            }

            // Trailing signs only exist for patterns 3 ("n-") and 4 ("n -"), and never together
            // with a leading sign.
            if (negative || (format.NumberNegativePattern != 3 && format.NumberNegativePattern != 4))
            {
                return false;
            }

            int next = index;
            if (format.NumberNegativePattern == 4 && next < text.Length && text[next] == ' ')
            {
                next++;
            }

            if (next >= text.Length)
            {
                // Pattern 4 accepts a trailing space alone as the start of " -".
                return format.NumberNegativePattern == 4 && next != index;
            }

            if (!Consume(text, next, format.NegativeSign, out int signIndex) ||
                signIndex != text.Length)
            {
                return false;
            }

            trailingSigned = true;
            return true;
        }

        /// <summary>
        /// Gets the fraction-digit limit applied to typed input.
        /// </summary>
        /// <returns>Zero for integers, otherwise <see cref="DecimalPlaces"/> or the maximum supported count.</returns>
        private int GetMaxFractionDigits()
        {
            // Integer targets allow no fraction digits; DecimalPlaces 0 on a non-integer target
            // allows up to 28.
            if (IsIntegerTarget(null))
            {
                return 0;
            }

            if (DecimalPlaces > 0)
            {
                return DecimalPlaces;
            }

            return MaxDecimalPlaces;
        }

        /// <summary>
        /// Tests whether the range and type allow a minus sign to be typed.
        /// </summary>
        /// <returns>True when a negative number could be valid.</returns>
        private bool AllowsNegative()
        {
            // A non-negative Minimum blocks the minus key so input that could only be clamped is
            // never typed.
            if (Minimum is decimal minimum && minimum >= 0)
            {
                return false;
            }

            // Unsigned target types refuse a minus even with no Minimum set.
            switch (Type.GetTypeCode(GetUnderlying(ResolveTargetType(null))))
            {
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Tests whether a keypress is a decimal separator: a point, a comma or the culture's own
        /// separator.
        /// </summary>
        private static bool IsDecimalSeparatorInput(string input, NumberFormatInfo format)
        {
            return input == "." || input == "," || input == format.NumberDecimalSeparator;
        }

        /// <summary>
        /// Tests whether a keypress is a minus sign: the culture's sign, a hyphen-minus or U+2212.
        /// </summary>
        private static bool IsNegativeSignInput(string input, NumberFormatInfo format)
        {
            return input == format.NegativeSign || input == "-" || input == "−";
        }

        /// <summary>
        /// Tests whether a grouping mark consists only of whitespace, so that a typed space may
        /// stand in for it.
        /// </summary>
        private static bool IsWhitespaceSeparator(string separator)
        {
            if (string.IsNullOrEmpty(separator))
            {
                return false;
            }

            for (int i = 0; i < separator.Length; i++)
            {
                if (!char.IsWhiteSpace(separator[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Consumes the grouping mark, or a whitespace character standing in for a whitespace
        /// grouping mark.
        /// </summary>
        /// <param name="text">The text being scanned.</param>
        /// <param name="index">The index of the candidate mark.</param>
        /// <param name="format">The current culture number format.</param>
        /// <param name="next">Receives the index to resume scanning from.</param>
        /// <returns>True when a grouping mark was consumed.</returns>
        private static bool TryConsumeGroupSeparator(string text, int index, NumberFormatInfo format, out int next)
        {
            if (Consume(text, index, format.NumberGroupSeparator, out next))
            {
                return true;
            }

            if (IsWhitespaceSeparator(format.NumberGroupSeparator) &&
                index < text.Length &&
                char.IsWhiteSpace(text[index]))
            {
                next = index + 1;
                return true;
            }

            next = index;
            return false;
        }

        /// <summary>
        /// Consumes a culture token at an index when it matches.
        /// </summary>
        /// <param name="text">The text being scanned.</param>
        /// <param name="index">The index to match at.</param>
        /// <param name="token">The token to match.</param>
        /// <param name="next">Receives the index after the token.</param>
        /// <returns>True when the token matched.</returns>
        private static bool Consume(string text, int index, string token, out int next)
        {
            next = index;
            // Empty tokens never match, so a culture with an empty sign or separator cannot make
            // the scan loop stand still.
            if (string.IsNullOrEmpty(token) || index + token.Length > text.Length)
            {
                return false;
            }

            if (string.CompareOrdinal(text, index, token, 0, token.Length) != 0)
            {
                return false;
            }

            next = index + token.Length;
            return true;
        }

        /// <summary>
        /// Tests whether text contains at least one digit.
        /// </summary>
        /// <param name="text">The text to inspect.</param>
        /// <returns>True when any character is 0-9.</returns>
        private static bool ContainsDigit(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] >= '0' && text[i] <= '9')
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads text from a clipboard data object, preferring Unicode text.
        /// </summary>
        /// <param name="data">The paste data.</param>
        /// <param name="text">Receives the clipboard text.</param>
        /// <returns>True when text is available.</returns>
        private static bool TryReadClipboardText(IDataObject data, out string text)
        {
            text = null;
            if (data == null)
            {
                return false;
            }

            // Unicode text is preferred over plain text so characters outside the ANSI code page
            // survive the paste.
            if (data.GetDataPresent(DataFormats.UnicodeText))
            {
                text = data.GetData(DataFormats.UnicodeText) as string;
            }
            else if (data.GetDataPresent(DataFormats.Text))
            {
                text = data.GetData(DataFormats.Text) as string;
            }
            else
            {
                return false;
            }

            // Present but non-string data counts as empty text, which the paste handler allows.
            text = text ?? string.Empty;
            return true;
        }

        /// <summary>
        /// Hints input methods into numeric entry.
        /// </summary>
        /// <returns>The input scope object.</returns>
        private static InputScope CreateNumericInputScope()
        {
            return new InputScope
            {
                Names =
                {
                    new InputScopeName(InputScopeNameValue.Number)
                }
            };
        }

        /// <summary>
        /// Adds decimals without surfacing overflow outside the public API.
        /// </summary>
        /// <param name="value">The value to adjust.</param>
        /// <param name="delta">The amount to add.</param>
        /// <returns>The adjusted value, clamped to the decimal ends on overflow.</returns>
        private static decimal Add(decimal value, decimal delta)
        {
            try
            {
                return value + delta;
            }
            catch (OverflowException)
            {
                // Saturates at the decimal limits; the range and target-type clamps later bring
                // the value into range.
                return delta >= 0 ? decimal.MaxValue : decimal.MinValue;
            }
        }

        #endregion
    }
}
