namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// Represents the DateTime format to use
    /// </summary>
    public enum DateTimeFormat
    {
        /// <summary>
        /// Custom uses a caller-supplied pattern; the others name standard .NET date and time
        /// formats.
        /// </summary>
        Custom,
        FullDateTime,
        LongDate,
        LongTime,
        ShortDate,
        ShortTime,
        MonthDay,
        RFC1123,
        SortableDateTime,
        UniversalSortableDateTime,
        YearMonth
    }
}
