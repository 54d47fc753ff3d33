/*
 * Edits a nullable DateTime through a templated text box, two repeat buttons and a popup, with the
 * Value dependency property as the single source of truth. Typed or pasted text is parsed by
 * DateTimeFormatHelper and written through CommitValue, which sets the value's Kind and clamps it
 * to Minimum/Maximum before storing it. Spinning starts from pending text or Value, picks the
 * segment under the caret and commits the result with reformatting. OnValueChanged reformats the
 * text, refreshes the spin buttons and raises ValueChanged, unless the change came from live
 * typing. The flags _updatingText, _editingText and _writingBack stop these steps from feeding
 * back into each other.
 */
using WelmeLio.Core.WPFGUI.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// Abstract base with no public constructor; subclasses supply the template and may override
    /// OnPopupOpened and OnValueUpdated to react to popup opening and value or range changes.
    /// </summary>
    public abstract class DateTimeEditor : Control
    {
        /// <summary>
        /// Template part names looked up in OnApplyTemplate; a missing or wrongly typed part leaves
        /// its field null, and each use of a part checks for null first or is reached only after
        /// such a check.
        /// </summary>
        protected const string PartTextBox = "PART_TextBox";

        protected const string PartIncreaseButton = "PART_IncreaseButton";

        protected const string PartDecreaseButton = "PART_DecreaseButton";

        protected const string PartDropDownButton = "PART_DropDownButton";

        protected const string PartPopup = "PART_Popup";

        protected const string PartWatermark = "PART_Watermark";

        /// <summary>
        /// Segment layout of the text last written by RefreshText, filled by
        /// DateTimeFormatHelper.Format and emptied when Value is null; SelectPart reads it to find
        /// the character range of a spun segment.
        /// </summary>
        private readonly List<DateTimeTextPart> _parts = new List<DateTimeTextPart>();
        private TextBox _textBox;
        private RepeatButton _increaseButton;
        private RepeatButton _decreaseButton;
        private TextBlock _watermark;
        private Popup _popup;
        /// <summary>
        /// True only while RefreshText assigns the text box, so OnTextBoxTextChanged ignores that
        /// change; without it, every reformat would mark the text dirty and commit it again.
        /// </summary>
        private bool _updatingText;
        /// <summary>
        /// True when the text box holds user-entered text that has not yet been replaced by a
        /// formatted Value; Escape, CommitText and SpinOrigin act on the text only while this is
        /// set.
        /// </summary>
        private bool _textDirty;
        /// <summary>
        /// Set while CorrectValue writes back a normalized value, so the nested OnValueChanged
        /// skips correcting again and goes straight to refreshing and raising the event.
        /// </summary>
        private bool _writingBack;
        /// <summary>
        /// Set while CommitValue stores a value parsed from live typing, so OnValueChanged leaves
        /// the text box as the user typed it instead of reformatting under the caret.
        /// </summary>
        private bool _editingText;
        /// <summary>
        /// Set together by Spin so that the next RefreshText selects the segment that was changed
        /// instead of the whole text; RefreshText always resets _selectSpunPart afterwards.
        /// </summary>
        private bool _selectSpunPart;
        private DateTimePart _selectionPart;

        /// <summary>
        /// Null means no date and shows as empty text; binds two-way by default so spins and edits
        /// flow back to the source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value),
                typeof(DateTime?),
                typeof(DateTimeEditor),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Bubbles with old and new values; when a value is corrected, a single event is raised
        /// from the nested change, so OldValue is the uncorrected value rather than the one held
        /// before.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent(
                nameof(ValueChanged),
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<DateTime?>),
                typeof(DateTimeEditor));

        /// <summary>
        /// Format and FormatString together produce Pattern; a change to either one reformats the
        /// current text.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register(
                nameof(Format),
                typeof(DateTimeFormat),
                typeof(DateTimeEditor),
                new PropertyMetadata(DateTimeFormat.ShortTime, OnFormatChanged));

        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register(
                nameof(FormatString),
                typeof(string),
                typeof(DateTimeEditor),
                new PropertyMetadata(null, OnFormatChanged));

        /// <summary>
        /// Kind, Minimum, Maximum and ClipValueToMinMax all trigger OnRangeChanged, which
        /// normalizes the current Value against the new settings.
        /// </summary>
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(
                nameof(Kind),
                typeof(DateTimeKind),
                typeof(DateTimeEditor),
                new PropertyMetadata(DateTimeKind.Unspecified, OnRangeChanged));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                nameof(Minimum),
                typeof(DateTime?),
                typeof(DateTimeEditor),
                new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                nameof(Maximum),
                typeof(DateTime?),
                typeof(DateTimeEditor),
                new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty ClipValueToMinMaxProperty =
            DependencyProperty.Register(
                nameof(ClipValueToMinMax),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(true, OnRangeChanged));

        /// <summary>
        /// Coerced to at least 1, so 0 or -5 becomes 1; the spin direction comes from the sign
        /// passed to Spin, not from Step.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register(
                nameof(Step),
                typeof(int),
                typeof(DateTimeEditor),
                new PropertyMetadata(1, null, CoerceStep));

        /// <summary>
        /// AllowSpin, IsReadOnly and AllowTextInput share OnEditableStateChanged, which updates the
        /// text box, the spin buttons and the popup.
        /// </summary>
        public static readonly DependencyProperty AllowSpinProperty =
            DependencyProperty.Register(
                nameof(AllowSpin),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(true, OnEditableStateChanged));

        public static readonly DependencyProperty ShowButtonSpinnerProperty =
            DependencyProperty.Register(
                nameof(ShowButtonSpinner),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ShowDropDownButtonProperty =
            DependencyProperty.Register(
                nameof(ShowDropDownButton),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
                nameof(IsReadOnly),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(false, OnEditableStateChanged));

        public static readonly DependencyProperty AllowTextInputProperty =
            DependencyProperty.Register(
                nameof(AllowTextInput),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(true, OnEditableStateChanged));

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(
                nameof(Watermark),
                typeof(string),
                typeof(DateTimeEditor),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to Right; here it only positions the watermark, through
        /// UpdateWatermarkAlignment.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                nameof(TextAlignment),
                typeof(TextAlignment),
                typeof(DateTimeEditor),
                new PropertyMetadata(TextAlignment.Right, OnTextAlignmentChanged));

        /// <summary>
        /// Mirrors the popup's open state; OnIsOpenChanged refuses to open it while the control is
        /// read-only or disabled.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(
                nameof(IsOpen),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(false, OnIsOpenChanged));

        public static readonly DependencyProperty IsUndoEnabledProperty =
            DependencyProperty.Register(
                nameof(IsUndoEnabled),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(true));

        /// <summary>
        /// When true, the text box selects all its text each time it gains keyboard focus.
        /// </summary>
        public static readonly DependencyProperty SelectAllOnFocusProperty =
            DependencyProperty.Register(
                nameof(SelectAllOnFocus),
                typeof(bool),
                typeof(DateTimeEditor),
                new PropertyMetadata(true));

        /// <summary>
        /// The editor itself takes neither focus nor a tab stop, so focus lands on the template's
        /// text box, and Local tab navigation moves through its parts in their own order within the
        /// control.
        /// </summary>
        static DateTimeEditor()
        {
            FocusableProperty.OverrideMetadata(
                typeof(DateTimeEditor),
                new FrameworkPropertyMetadata(false));

            IsTabStopProperty.OverrideMetadata(
                typeof(DateTimeEditor),
                new FrameworkPropertyMetadata(false));

            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(
                typeof(DateTimeEditor),
                new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
        }

        protected DateTimeEditor()
        {
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<DateTime?> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public DateTimeFormat Format
        {
            get { return (DateTimeFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        public DateTimeKind Kind
        {
            get { return (DateTimeKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }

        public DateTime? Minimum
        {
            get { return (DateTime?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public DateTime? Maximum
        {
            get { return (DateTime?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public bool ClipValueToMinMax
        {
            get { return (bool)GetValue(ClipValueToMinMaxProperty); }
            set { SetValue(ClipValueToMinMaxProperty, value); }
        }

        public int Step
        {
            get { return (int)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public bool AllowSpin
        {
            get { return (bool)GetValue(AllowSpinProperty); }
            set { SetValue(AllowSpinProperty, value); }
        }

        public bool ShowButtonSpinner
        {
            get { return (bool)GetValue(ShowButtonSpinnerProperty); }
            set { SetValue(ShowButtonSpinnerProperty, value); }
        }

        public bool ShowDropDownButton
        {
            get { return (bool)GetValue(ShowDropDownButtonProperty); }
            set { SetValue(ShowDropDownButtonProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool AllowTextInput
        {
            get { return (bool)GetValue(AllowTextInputProperty); }
            set { SetValue(AllowTextInputProperty, value); }
        }

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public bool IsUndoEnabled
        {
            get { return (bool)GetValue(IsUndoEnabledProperty); }
            set { SetValue(IsUndoEnabledProperty, value); }
        }

        public bool SelectAllOnFocus
        {
            get { return (bool)GetValue(SelectAllOnFocusProperty); }
            set { SetValue(SelectAllOnFocusProperty, value); }
        }

        /// <summary>
        /// Handlers are detached from the old parts before the new template's parts are fetched, so
        /// a re-templated control does not keep listening to discarded elements; the text box,
        /// buttons, watermark and popup are then synced to the current properties.
        /// </summary>
        public override void OnApplyTemplate()
        {
            DetachTemplate();

            base.OnApplyTemplate();

            _textBox = GetTemplateChild(PartTextBox) as TextBox;
            _increaseButton = GetTemplateChild(PartIncreaseButton) as RepeatButton;
            _decreaseButton = GetTemplateChild(PartDecreaseButton) as RepeatButton;
            _watermark = GetTemplateChild(PartWatermark) as TextBlock;
            _popup = GetTemplateChild(PartPopup) as Popup;

            AttachTemplate();
            UpdateTextEditable();
            UpdateWatermarkAlignment();
            UpdateSpinButtons();
            SyncPopup();
            RefreshText();
        }

        /// <summary>
        /// The wheel spins only while keyboard focus is inside the editor, so scrolling past an
        /// unfocused editor leaves its value alone; any positive delta spins up one step and any
        /// negative delta down one.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);

            if (e.Handled
                || !AllowSpin
                || IsReadOnly
                || !IsEnabled
                || !IsKeyboardFocusWithin
                || e.Delta == 0)
            {
                return;
            }

            Spin(e.Delta > 0 ? 1 : -1);
            e.Handled = true;
        }

        protected virtual void OnPopupOpened()
        {
        }

        protected virtual void OnValueUpdated()
        {
        }

        /// <summary>
        /// Recomputed from Format, FormatString and the current culture on every access rather than
        /// cached.
        /// </summary>
        protected string Pattern
        {
            get { return DateTimeFormatHelper.GetPattern(Format, FormatString, CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// If CorrectValue rewrote Value, the nested callback has already refreshed and raised the
        /// event, so this outer call stops; for example, with Maximum 18:00 and clipping on,
        /// setting 19:30 writes back 18:00 and only that change is reported.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeEditor owner = (DateTimeEditor)d;

            if (!owner._writingBack && owner.CorrectValue())
            {
                return;
            }

            // During live typing the text is left as entered; reformatting it would move the caret
            // and rewrite partial input.
            if (!owner._editingText)
            {
                owner.RefreshText();
            }

            owner.UpdateSpinButtons();
            owner.OnValueUpdated();
            owner.RaiseEvent(
                new RoutedPropertyChangedEventArgs<DateTime?>(
                    (DateTime?)e.OldValue,
                    (DateTime?)e.NewValue,
                    ValueChangedEvent));
        }

        protected static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeEditor)d).RefreshText();
        }

        /// <summary>
        /// CorrectValue returns true when it changed Value, and then OnValueChanged has already
        /// updated the buttons; otherwise they are updated here. OnValueUpdated runs in both cases
        /// so subclasses see range changes.
        /// </summary>
        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeEditor owner = (DateTimeEditor)d;

            if (!owner.CorrectValue())
            {
                owner.UpdateSpinButtons();
            }

            owner.OnValueUpdated();
        }

        private static object CoerceStep(DependencyObject d, object baseValue)
        {
            int step = (int)baseValue;

            return step < 1 ? 1 : step;
        }

        /// <summary>
        /// Becoming read-only also closes an open popup, matching the rule in OnIsOpenChanged.
        /// </summary>
        private static void OnEditableStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeEditor owner = (DateTimeEditor)d;

            owner.UpdateTextEditable();
            owner.UpdateSpinButtons();

            if (owner.IsReadOnly && owner.IsOpen)
            {
                owner.IsOpen = false;
            }
        }

        private static void OnTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeEditor)d).UpdateWatermarkAlignment();
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeEditor owner = (DateTimeEditor)d;

            // Setting IsOpen back to false re-enters this callback with false, and that nested
            // call syncs the popup closed.
            if ((bool)e.NewValue && (owner.IsReadOnly || !owner.IsEnabled))
            {
                owner.IsOpen = false;
                return;
            }

            owner.SyncPopup();

            if (owner.IsOpen)
            {
                owner.OnPopupOpened();
            }
        }

        /// <summary>
        /// Returns true only when it wrote a different value. Kind is compared separately because
        /// DateTime equality ignores it; with Kind set to Utc, 10:00 Unspecified becomes 10:00 Utc,
        /// which is equal by ticks but still has to be written back.
        /// </summary>
        private bool CorrectValue()
        {
            if (!Value.HasValue)
            {
                return false;
            }

            DateTime normalized = Normalize(Value.Value);

            if (normalized == Value.Value && normalized.Kind == Value.Value.Kind)
            {
                return false;
            }

            _writingBack = true;

            try
            {
                SetCurrentValue(ValueProperty, normalized);
            }
            finally
            {
                _writingBack = false;
            }

            return true;
        }

        /// <summary>
        /// The pasting handler is attached through DataObject rather than as a TextBox event;
        /// DetachTemplate removes exactly this set of handlers.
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
            }

            if (_increaseButton != null)
            {
                _increaseButton.Click += OnIncreaseClick;
            }

            if (_decreaseButton != null)
            {
                _decreaseButton.Click += OnDecreaseClick;
            }

            if (_popup != null)
            {
                _popup.Closed += OnPopupClosed;
            }
        }

        /// <summary>
        /// Unhooks every handler that AttachTemplate added and clears the part fields, so nothing
        /// refers to parts from a previous template.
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

            if (_popup != null)
            {
                _popup.Closed -= OnPopupClosed;
            }

            _textBox = null;
            _increaseButton = null;
            _decreaseButton = null;
            _watermark = null;
            _popup = null;
        }

        /// <summary>
        /// Each user edit is marked dirty and tried at once with a strict parse; text that does not
        /// parse yet stays as typed and dirty until Enter or loss of focus.
        /// </summary>
        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_updatingText)
            {
                return;
            }

            _textDirty = true;
            CommitEditedText();
        }

        private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (SelectAllOnFocus && _textBox != null)
            {
                // Deferred to the dispatcher so the select-all runs after the focus change has
                // finished; SelectText checks focus again because it may have moved in the
                // meantime.
                _textBox.Dispatcher.BeginInvoke(new Action(SelectText), DispatcherPriority.Input);
            }
        }

        private void SelectText()
        {
            if (_textBox != null && _textBox.IsKeyboardFocused)
            {
                _textBox.SelectAll();
            }
        }

        private void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText(true);
        }

        /// <summary>
        /// Space is inserted here directly and always marked handled, so a rejected space is
        /// swallowed; it must pass both as a single character and as part of the whole resulting
        /// text. Alt or Ctrl with Space pass through untouched.
        /// </summary>
        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space
                && (Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == ModifierKeys.None)
            {
                const string space = " ";

                if (CanType()
                    && DateTimeFormatHelper.IsAllowedText(space, CultureInfo.CurrentCulture)
                    && DateTimeFormatHelper.IsAllowedText(BuildProposedText(space), CultureInfo.CurrentCulture))
                {
                    _textBox.SelectedText = space;
                    // Collapses the selection so the caret sits right after the inserted space.
                    _textBox.Select(_textBox.SelectionStart + _textBox.SelectionLength, 0);
                }

                e.Handled = true;
                return;
            }

            // Enter commits with the loose parse, the same way losing focus does.
            if (e.Key == Key.Return)
            {
                CommitText(true);
                e.Handled = true;
                return;
            }

            // Escape is consumed only when there is a pending edit to discard; otherwise it keeps
            // routing to outer handlers.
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

            // Up and Down spin under the same conditions as the buttons and the mouse wheel.
            if (!AllowSpin
                || IsReadOnly
                || !IsEnabled
                || (e.Key != Key.Up && e.Key != Key.Down))
            {
                return;
            }

            Spin(e.Key == Key.Up ? 1 : -1);
            e.Handled = true;
        }

        /// <summary>
        /// Filters each typed fragment on its own; unlike Space, the resulting whole text is not
        /// checked here.
        /// </summary>
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!CanType())
            {
                e.Handled = true;
                return;
            }

            if (!DateTimeFormatHelper.IsAllowedText(e.Text ?? string.Empty, CultureInfo.CurrentCulture))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Pasted text loses NUL, CR and LF characters before it is checked. If stripping changed
        /// it, the original paste is cancelled and the cleaned text replaces the selection instead,
        /// so "12:30" followed by a line break is inserted as "12:30", and that insertion goes
        /// through the normal TextChanged commit.
        /// </summary>
        private void OnTextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!CanType())
            {
                e.CancelCommand();
                return;
            }

            string text = null;

            if (e.DataObject != null && e.DataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                text = e.DataObject.GetData(DataFormats.UnicodeText) as string;
            }
            else if (e.DataObject != null && e.DataObject.GetDataPresent(DataFormats.Text))
            {
                text = e.DataObject.GetData(DataFormats.Text) as string;
            }

            text = text ?? string.Empty;
            string paste = text
                .Replace("\0", string.Empty)
                .Replace("\r", string.Empty)
                .Replace("\n", string.Empty);

            if (!DateTimeFormatHelper.IsAllowedText(paste, CultureInfo.CurrentCulture))
            {
                e.CancelCommand();
                return;
            }

            if (!string.Equals(paste, text, StringComparison.Ordinal))
            {
                e.CancelCommand();

                if (_textBox != null)
                {
                    _textBox.SelectedText = paste;
                }
            }
        }

        private void OnIncreaseClick(object sender, RoutedEventArgs e)
        {
            Spin(1);
        }

        private void OnDecreaseClick(object sender, RoutedEventArgs e)
        {
            Spin(-1);
        }

        /// <summary>
        /// A popup that closes by itself is mirrored back into IsOpen so the property does not stay
        /// true.
        /// </summary>
        private void OnPopupClosed(object sender, EventArgs e)
        {
            if (IsOpen)
            {
                IsOpen = false;
            }
        }

        /// <summary>
        /// The segment under the caret in the origin's formatted text decides what changes;
        /// DateTimeFormatHelper.Add receives that segment, the direction and Step, and the result
        /// is committed with reformatting so the spun segment is selected again.
        /// </summary>
        private void Spin(int direction)
        {
            if (!AllowSpin || IsReadOnly || !IsEnabled || direction == 0)
            {
                return;
            }

            DateTime origin = SpinOrigin();
            DateTimePart part = CurrentPart(origin);
            DateTime spun = DateTimeFormatHelper.Add(origin, part, direction, Step);

            _selectionPart = part;
            _selectSpunPart = true;
            CommitValue(spun, true);
        }

        /// <summary>
        /// Pending text that parses loosely takes priority, so spinning continues from what the
        /// user sees. Without it, spinning starts from Value, and if that is null, from now when
        /// the pattern shows a time or from today otherwise.
        /// </summary>
        private DateTime SpinOrigin()
        {
            if (_textDirty
                && _textBox != null
                && TryReadText(true, out DateTime parsed))
            {
                return parsed;
            }

            if (Value.HasValue)
            {
                return Value.Value;
            }

            return DateTimeFormatHelper.ContainsTime(Pattern) ? DateTime.Now : DateTime.Today;
        }

        /// <summary>
        /// The origin is formatted into a fresh list rather than _parts, so the segment positions
        /// match the origin's own text even when it differs from the text shown.
        /// </summary>
        private DateTimePart CurrentPart(DateTime origin)
        {
            List<DateTimeTextPart> parts = new List<DateTimeTextPart>();

            DateTimeFormatHelper.Format(origin, Pattern, CultureInfo.CurrentCulture, parts);

            if (_textBox != null)
            {
                // When the whole text is selected, as after focus with SelectAllOnFocus, position
                // 0 is used, so the first segment spins.
                int position = _textBox.SelectionLength == _textBox.Text.Length
                    ? 0
                    : _textBox.SelectionStart;

                return DateTimeFormatHelper.PartAt(parts, position);
            }

            // With no text box there is no caret, so Day is used when the pattern has a date and
            // Hour otherwise.
            return DateTimeFormatHelper.ContainsDate(Pattern) ? DateTimePart.Day : DateTimePart.Hour;
        }

        /// <summary>
        /// Live, strict commit used while typing. Blank text becomes null only when the bound
        /// source can hold null, and unparsable text is left uncommitted without resetting
        /// anything.
        /// </summary>
        private void CommitEditedText()
        {
            if (_textBox == null || !CanType())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_textBox.Text))
            {
                if (CanCommitNull())
                {
                    CommitValue(null, false);
                }

                return;
            }

            if (TryReadText(false, out DateTime parsed))
            {
                CommitValue(parsed, false);
            }
        }

        /// <summary>
        /// Final commit on Enter or loss of focus, using the loose parse when asked. Blank text
        /// that cannot become null, and text that does not parse, both revert to the formatted
        /// Value.
        /// </summary>
        private void CommitText(bool allowLoose)
        {
            if (!_textDirty || _textBox == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_textBox.Text))
            {
                if (CanCommitNull())
                {
                    CommitValue(null, true);
                    return;
                }

                _textDirty = false;
                RefreshText();
                return;
            }

            if (!TryReadText(allowLoose, out DateTime parsed))
            {
                _textDirty = false;
                RefreshText();
                return;
            }

            CommitValue(parsed, true);
        }

        /// <summary>
        /// The current Value is passed along with the text, pattern and culture; allowLoose selects
        /// between the strict typing-time parse and the lenient final parse.
        /// </summary>
        private bool TryReadText(bool allowLoose, out DateTime parsed)
        {
            return DateTimeFormatHelper.TryParse(
                _textBox.Text,
                Pattern,
                Value,
                CultureInfo.CurrentCulture,
                allowLoose,
                out parsed);
        }

        /// <summary>
        /// Normalizes first so sameValue is judged against what will actually be stored.
        /// SetCurrentValue keeps any binding on Value in place, and _editingText tells
        /// OnValueChanged whether to reformat the text.
        /// </summary>
        protected void CommitValue(DateTime? value, bool formatText)
        {
            if (value.HasValue)
            {
                value = Normalize(value.Value);
            }

            bool sameValue = Nullable.Equals(Value, value);

            _editingText = !formatText;

            try
            {
                SetCurrentValue(ValueProperty, value);
            }
            finally
            {
                _editingText = false;
            }

            // On the typing path the text stays dirty, so Escape and a later commit still treat it
            // as the user's own.
            if (!formatText)
            {
                _textDirty = true;
                return;
            }

            _textDirty = false;

            // An unchanged value raises no property change, so the text is refreshed here; for
            // example, loosely parsed text is replaced by its formatted form even though Value
            // stays the same.
            if (sameValue)
            {
                RefreshText();
            }
        }

        /// <summary>
        /// Sets the Kind first, then clamps. The comparisons ignore Kind, and the minimum is
        /// checked before the maximum, so with Minimum 08:00 above Maximum 07:00, a value of 06:00
        /// is raised to 08:00 and then lowered to 07:00.
        /// </summary>
        private DateTime Normalize(DateTime value)
        {
            value = ApplyKind(value);

            if (!ClipValueToMinMax)
            {
                return value;
            }

            if (Minimum.HasValue && value < Minimum.Value)
            {
                value = ApplyKind(Minimum.Value);
            }

            if (Maximum.HasValue && value > Maximum.Value)
            {
                value = ApplyKind(Maximum.Value);
            }

            return value;
        }

        /// <summary>
        /// Unspecified only relabels the value. Local converts a Utc value and relabels any other,
        /// and Utc converts a Local value and relabels any other, so with Kind Local, 12:00
        /// Unspecified stays 12:00 but 12:00 Utc shifts by the local offset.
        /// </summary>
        private DateTime ApplyKind(DateTime value)
        {
            if (Kind == DateTimeKind.Unspecified)
            {
                return DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
            }

            if (Kind == DateTimeKind.Local)
            {
                return value.Kind == DateTimeKind.Utc
                    ? value.ToLocalTime()
                    : DateTime.SpecifyKind(value, DateTimeKind.Local);
            }

            return value.Kind == DateTimeKind.Local
                ? value.ToUniversalTime()
                : DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }

        /// <summary>
        /// Formats Value into the text box and _parts, writing the text only when it differs and
        /// under _updatingText. Selection is touched only while the text box has focus: the spun
        /// segment after a spin, otherwise the whole text.
        /// </summary>
        private void RefreshText()
        {
            if (_textBox == null)
            {
                return;
            }

            string text;

            if (Value.HasValue)
            {
                text = DateTimeFormatHelper.Format(Value.Value, Pattern, CultureInfo.CurrentCulture, _parts);
            }
            else
            {
                _parts.Clear();
                text = string.Empty;
            }

            if (_textBox.Text != text)
            {
                _updatingText = true;

                try
                {
                    _textBox.Text = text;
                }
                finally
                {
                    _updatingText = false;
                }
            }

            _textDirty = false;

            if (!_textBox.IsKeyboardFocused)
            {
                _selectSpunPart = false;
                return;
            }

            if (_selectSpunPart && Value.HasValue)
            {
                SelectPart(_selectionPart);
            }
            else
            {
                _textBox.SelectAll();
            }

            _selectSpunPart = false;
        }

        /// <summary>
        /// Falls back to selecting everything when the pattern has no segment for that part.
        /// </summary>
        private void SelectPart(DateTimePart part)
        {
            if (DateTimeFormatHelper.TryGetRange(_parts, part, out int start, out int length))
            {
                _textBox.Select(start, length);
                return;
            }

            _textBox.SelectAll();
        }

        /// <summary>
        /// Text entry is blocked by either IsReadOnly or AllowTextInput being false; only the first
        /// of these also stops spinning.
        /// </summary>
        private void UpdateTextEditable()
        {
            if (_textBox != null)
            {
                _textBox.IsReadOnly = IsReadOnly || !AllowTextInput;
            }
        }

        /// <summary>
        /// Depends only on the enabled, read-only and spin settings, not on Minimum or Maximum;
        /// clamping is done by Normalize instead.
        /// </summary>
        private void UpdateSpinButtons()
        {
            bool enabled = IsEnabled && !IsReadOnly && AllowSpin;

            if (_increaseButton != null)
            {
                _increaseButton.IsEnabled = enabled;
            }

            if (_decreaseButton != null)
            {
                _decreaseButton.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Justify and any other alignment fall into the default case and align the watermark to
        /// the right.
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
        /// Writes the popup's IsOpen only when it differs from the control's.
        /// </summary>
        private void SyncPopup()
        {
            if (_popup != null && _popup.IsOpen != IsOpen)
            {
                _popup.IsOpen = IsOpen;
            }
        }

        private bool CanType()
        {
            return _textBox != null && IsEnabled && !IsReadOnly && AllowTextInput;
        }

        /// <summary>
        /// With an unknown source type, null is allowed; otherwise only reference types and
        /// Nullable&lt;T&gt; accept it, so a plain DateTime source makes blank text revert instead
        /// of committing null.
        /// </summary>
        private bool CanCommitNull()
        {
            if (!TryReadBindingType(out Type propertyType))
            {
                return true;
            }

            return !propertyType.IsValueType
                   || Nullable.GetUnderlyingType(propertyType) != null;
        }

        /// <summary>
        /// Looks up the bound source property by reflection. It gives up when there is no binding,
        /// when a converter is present (the source type then says nothing about what null becomes),
        /// when the source or path is unresolved, or when the name matches more than one property.
        /// </summary>
        private bool TryReadBindingType(out Type propertyType)
        {
            propertyType = null;

            BindingExpression expression = BindingOperations.GetBindingExpression(this, ValueProperty);

            if (expression == null)
            {
                return false;
            }

            Binding binding = expression.ParentBinding;

            if (binding != null && binding.Converter != null)
            {
                return false;
            }

            object source = expression.ResolvedSource;
            string path = expression.ResolvedSourcePropertyName;

            if (source == null || string.IsNullOrEmpty(path))
            {
                return false;
            }

            PropertyInfo property;

            try
            {
                property = source.GetType().GetProperty(
                    path,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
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
        /// Builds the text as it would look after replacing the current selection, with start and
        /// length clamped to the text; inserting a space into "12:30" with the selection at index
        /// 2, length 1, gives "12 30".
        /// </summary>
        private string BuildProposedText(string insertion)
        {
            string current = _textBox.Text ?? string.Empty;
            int start = _textBox.SelectionStart;

            if (start < 0 || start > current.Length)
            {
                start = start < 0 ? 0 : current.Length;
            }

            int length = _textBox.SelectionLength;

            if (length < 0)
            {
                length = 0;
            }

            if (start + length > current.Length)
            {
                length = current.Length - start;
            }

            return current.Substring(0, start) + insertion + current.Substring(start + length);
        }
    }
}
