/*
 * Offers a drop-down list of times of day for a date/time editor. When the popup opens, the list
 * is rebuilt with today's times spaced by TimeInterval and formatted with the current culture's
 * short time pattern. The entry nearest the current value, or the current time, is selected and
 * the list gets keyboard focus. A click or Enter on an entry keeps the date of the value and
 * replaces its time of day, commits it and closes the popup. While the popup stays open, value
 * updates move the selection to follow the value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace WelmeLio.Core.WPFGUI.Controls
{
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = PartTimeList, Type = typeof(ListBox))]
    public class TimePicker : DateTimeEditor
    {
        public static readonly DependencyProperty TimeIntervalProperty = DependencyProperty.Register(
            "TimeInterval",
            typeof(TimeSpan),
            typeof(TimePicker),
            new PropertyMetadata(TimeSpan.FromMinutes(30)));

        public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register(
            "MaxDropDownHeight",
            typeof(double),
            typeof(TimePicker),
            new PropertyMetadata(180d));

        private const string PartTimeList = "PART_TimeList";
        private ListBox _timeList;
        /// <summary>
        /// Set while FillTimeList rebuilds the list, so OnValueUpdated does not reselect items
        /// part-way through the rebuild.
        /// </summary>
        private bool _updatingList;

        public TimeSpan TimeInterval
        {
            get { return (TimeSpan)GetValue(TimeIntervalProperty); }
            set { SetValue(TimeIntervalProperty, value); }
        }

        public double MaxDropDownHeight
        {
            get { return (double)GetValue(MaxDropDownHeightProperty); }
            set { SetValue(MaxDropDownHeightProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // Handlers are detached from the previous list first, so a reapplied template neither
            // doubles them nor leaves them on a discarded ListBox.
            if (_timeList != null)
            {
                _timeList.PreviewMouseLeftButtonUp -= OnTimeListClick;
                _timeList.PreviewKeyDown -= OnTimeListKeyDown;
            }

            base.OnApplyTemplate();

            _timeList = GetTemplateChild(PartTimeList) as ListBox;
            if (_timeList == null)
            {
                return;
            }

            _timeList.PreviewMouseLeftButtonUp += OnTimeListClick;
            _timeList.PreviewKeyDown += OnTimeListKeyDown;
        }

        protected override void OnPopupOpened()
        {
            if (_timeList == null)
            {
                return;
            }

            FillTimeList();
            // Focus is deferred to Input priority, and FocusTimeList checks IsOpen again because
            // the popup may have closed by then.
            _timeList.Dispatcher.BeginInvoke(FocusTimeList, DispatcherPriority.Input);
        }

        protected override void OnValueUpdated()
        {
            if (!IsOpen || _timeList == null || _updatingList)
            {
                return;
            }

            SelectNearest(Value ?? DateTime.Now);
        }

        private void FocusTimeList()
        {
            if (_timeList != null && IsOpen)
            {
                _timeList.Focus();
            }
        }

        private void FillTimeList()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            TimeSpan interval = TimeInterval;
            // Zero, negative or over-twelve-hour intervals fall back to 30 minutes, which gives 48
            // entries from 00:00 to 23:30.
            if (interval <= TimeSpan.Zero || interval > TimeSpan.FromHours(12))
            {
                interval = TimeSpan.FromMinutes(30);
            }

            _updatingList = true;
            try
            {
                _timeList.Items.Clear();

                DateTime day = DateTime.Today;
                DateTime time = day;
                // The loop stops when the next time would fall on the next day or would not move
                // forward, or after 1440 entries. A one-minute interval gives exactly 1440
                // entries, 00:00 to 23:59.
                for (int i = 0; time.Date == day && i < (24 * 60); i++)
                {
                    _timeList.Items.Add(new TimeListItem(time, time.ToString(culture.DateTimeFormat.ShortTimePattern, culture)));
                    DateTime next = time.Add(interval);
                    if (next <= time || next.Date != day)
                    {
                        break;
                    }

                    time = next;
                }

                SelectNearest(Value ?? DateTime.Now);
            }
            finally
            {
                _updatingList = false;
            }
        }

        private void SelectNearest(DateTime value)
        {
            TimeListItem selected = null;
            TimeSpan nearest = TimeSpan.MaxValue;

            for (int i = 0; i < _timeList.Items.Count; i++)
            {
                TimeListItem item = (TimeListItem)_timeList.Items[i];
                // Only the time of day is compared and nothing wraps past midnight. A value of
                // 23:50 against a 30-minute list picks 23:30 (20 minutes away) rather than 00:00
                // (23h50m away). Because the test is strict, a tie keeps the earlier entry.
                TimeSpan diff = (item.Time.TimeOfDay - value.TimeOfDay).Duration();
                if (diff < nearest)
                {
                    nearest = diff;
                    selected = item;
                }
            }

            _timeList.SelectedItem = selected;
            if (selected != null)
            {
                _timeList.ScrollIntoView(selected);
            }
        }

        private void OnTimeListClick(object sender, MouseButtonEventArgs e)
        {
            // Clicks that land outside a ListBoxItem, such as on the scrollbar, find no container
            // and are ignored.
            ListBoxItem container = ItemsControl.ContainerFromElement(_timeList, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (container == null)
            {
                return;
            }

            ApplyTime(container.DataContext as TimeListItem ?? container.Content as TimeListItem);
        }

        private void OnTimeListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            ApplyTime(_timeList.SelectedItem as TimeListItem);
            e.Handled = true;
        }

        private void ApplyTime(TimeListItem item)
        {
            if (item == null)
            {
                return;
            }

            DateTime day = Value ?? DateTime.Today;
            // The date comes from Value, or today if there is none, and hour, minute and second
            // come from the entry. For example, a value at 14:07:45 with the 09:30 entry becomes
            // 09:30:00 on the same day.
            DateTime newValue = new DateTime(day.Year, day.Month, day.Day, item.Time.Hour, item.Time.Minute, item.Time.Second);
            CommitValue(newValue, true);
            IsOpen = false;
        }
    }

    /// <summary>
    /// Pairs a time with its preformatted display text so the list can show the text and ApplyTime
    /// can read the time.
    /// </summary>
    internal sealed class TimeListItem
    {
        public TimeListItem(DateTime time, string display)
        {
            Time = time;
            Display = display;
        }

        public DateTime Time { get; private set; }

        public string Display { get; private set; }
    }
}
