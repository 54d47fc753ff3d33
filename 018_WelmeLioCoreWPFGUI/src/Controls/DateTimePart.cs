namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// Represents the DateTime part to use
    /// </summary>
    internal enum DateTimePart
    {
        /// <summary>
        /// None marks text that belongs to no editable date part.
        /// </summary>
        None,
        Year,
        Month,
        Day,
        DayOfWeek,
        Hour,
        Minute,
        Second,
        Millisecond,
        AmPm
    }
}
