using System;
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>A native DateTimePicker-style editor. The editable text owns a continuous value, and the calendar shares that value for date selection.</summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = PartCalendar, Type = typeof(Calendar))]
    public class DateTimePicker : DateTimeEditor
    {
        private const string PartCalendar = "PART_Calendar";

        private Calendar _calendar;
        private bool _updatingCalendar;

        public static readonly DependencyProperty AutoCloseCalendarProperty = DependencyProperty.Register(nameof(AutoCloseCalendar), typeof(bool), typeof(DateTimePicker), new PropertyMetadata(false));
        public static readonly DependencyProperty TimePickerVisibilityProperty = DependencyProperty.Register(nameof(TimePickerVisibility), typeof(Visibility), typeof(DateTimePicker), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register(nameof(TimeFormat), typeof(DateTimeFormat), typeof(DateTimePicker), new PropertyMetadata(DateTimeFormat.ShortTime));
        public static readonly DependencyProperty TimeFormatStringProperty = DependencyProperty.Register(nameof(TimeFormatString), typeof(string), typeof(DateTimePicker), new PropertyMetadata(null));
        public static readonly DependencyProperty TimePickerAllowSpinProperty = DependencyProperty.Register(nameof(TimePickerAllowSpin), typeof(bool), typeof(DateTimePicker), new PropertyMetadata(true));
        public static readonly DependencyProperty TimePickerShowButtonSpinnerProperty = DependencyProperty.Register(nameof(TimePickerShowButtonSpinner), typeof(bool), typeof(DateTimePicker), new PropertyMetadata(true));
        public static readonly DependencyProperty CalendarWidthProperty = DependencyProperty.Register(nameof(CalendarWidth), typeof(double), typeof(DateTimePicker), new PropertyMetadata(240d));
        public static readonly DependencyProperty TimeWatermarkProperty = DependencyProperty.Register(nameof(TimeWatermark), typeof(string), typeof(DateTimePicker), new PropertyMetadata(null));

        /// <summary>Gets or sets whether choosing a calendar date leaves the popup open when false.</summary>
        public bool AutoCloseCalendar { get { return (bool)GetValue(AutoCloseCalendarProperty); } set { SetValue(AutoCloseCalendarProperty, value); } }
        /// <summary>Gets or sets whether the editable time pane is shown in the popup.</summary>
        public Visibility TimePickerVisibility { get { return (Visibility)GetValue(TimePickerVisibilityProperty); } set { SetValue(TimePickerVisibilityProperty, value); } }
        /// <summary>Gets or sets a display format for hour, minute, and second segments.</summary>
        public DateTimeFormat TimeFormat { get { return (DateTimeFormat)GetValue(TimeFormatProperty); } set { SetValue(TimeFormatProperty, value); } }
        /// <summary>Gets or sets a custom display format string for the time segments.</summary>
        public string TimeFormatString { get { return (string)GetValue(TimeFormatStringProperty); } set { SetValue(TimeFormatStringProperty, value); } }
        /// <summary>Gets or sets whether the time segments can spin.</summary>
        public bool TimePickerAllowSpin { get { return (bool)GetValue(TimePickerAllowSpinProperty); } set { SetValue(TimePickerAllowSpinProperty, value); } }
        /// <summary>Gets or sets whether spin buttons are shown for the time pane.</summary>
        public bool TimePickerShowButtonSpinner { get { return (bool)GetValue(TimePickerShowButtonSpinnerProperty); } set { SetValue(TimePickerShowButtonSpinnerProperty, value); } }
        /// <summary>Gets or sets the calendar and editing pane width.</summary>
        public double CalendarWidth { get { return (double)GetValue(CalendarWidthProperty); } set { SetValue(CalendarWidthProperty, value); } }
        /// <summary>Gets or sets the watermark for the time pane.</summary>
        public string TimeWatermark { get { return (string)GetValue(TimeWatermarkProperty); } set { SetValue(TimeWatermarkProperty, value); } }

        static DateTimePicker()
        {
            // The picker shows the long date with short time by default, while the base editor's
            // own default is left as it is.
            DateTimeEditor.FormatProperty.OverrideMetadata(typeof(DateTimePicker), new PropertyMetadata(DateTimeFormat.FullDateTime, DateTimeEditor.OnFormatChanged));
        }

        public override void OnApplyTemplate()
        {
            // Unhooks the old calendar first so a re-applied template does not leave a second
            // handler on a replaced calendar.
            if (_calendar != null) _calendar.SelectedDatesChanged -= OnCalendarSelectedDatesChanged;
            base.OnApplyTemplate();
            _calendar = GetTemplateChild(PartCalendar) as Calendar;
            if (_calendar == null) return;
            _calendar.SelectedDatesChanged += OnCalendarSelectedDatesChanged;
            // Synced right away so the calendar shows the current value and range before the popup
            // first opens.
            SyncCalendar();
        }

        protected override void OnPopupOpened()
        {
            SyncCalendar();
            if (_calendar != null) _calendar.Focus();
        }

        /// <summary>
        /// The calendar is synced only while the popup is open; opening it syncs anyway.
        /// </summary>
        protected override void OnValueUpdated() { if (IsOpen) SyncCalendar(); }

        /// <summary>Transfers a single calendar date into the shared continuous datetime value while preserving edited time segments.</summary>
        private void OnCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard skips changes raised by SyncCalendar itself, so setting the selection from
            // the value does not write the value back.
            if (_updatingCalendar || _calendar == null || _calendar.SelectedDate == null) return;
            DateTime date = _calendar.SelectedDate.Value;
            // With no value yet the current time of day is used, so picking a date gives a full
            // date-time and not midnight.
            DateTime time = Value ?? DateTime.Now;
            DateTime selected = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
            CommitValue(selected, true);
            // The popup closes only when AutoCloseCalendar is true, despite the property's
            // summary.
            if (AutoCloseCalendar) IsOpen = false;
        }

        private void SyncCalendar()
        {
            if (_calendar == null) return;
            _updatingCalendar = true;
            try
            {
                // The calendar's range follows Minimum and Maximum, so days outside them cannot be
                // picked.
                _calendar.DisplayDateStart = Minimum;
                _calendar.DisplayDateEnd = Maximum;
                // The calendar holds only the date part; the time stays in Value.
                DateTime? selected = Value == null ? null : Value.Value.Date;
                // Set only on change so an equal selection raises no extra selection event.
                if (_calendar.SelectedDate != selected) _calendar.SelectedDate = selected;
                if (selected != null) _calendar.DisplayDate = selected.Value;
            }
            finally
            {
                // Cleared in finally so an exception during sync cannot leave calendar picks
                // ignored for good.
                _updatingCalendar = false;
            }
        }
    }
}
