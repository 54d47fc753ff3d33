using System;

namespace WelmeLio.Core.Text.SupportModel
{
    /// <summary>
    /// DateTime values are the default date time format
    /// </summary>
    public class DateTimeSupport
    {
        #region Properties

        #region TemplateProcessor Normal DateTime Properties

        /// <summary>
        /// Get the current date in short format
        /// </summary>
        /// <returns>string value e.g. "6/2/2006"</returns>
        public string Date
        {
            // All of these read local time and format with the current culture, so the output
            // depends on machine settings.
            get { return DateTime.Now.ToShortDateString(); }
        }
        /// <summary>
        /// Get the current time in short format
        /// </summary>
        /// <returns>string value e.g.  "12:22"</returns>
        public string Time
        {
            get { return DateTime.Now.ToShortTimeString(); }
        }
        /// <summary>
        /// Get the current date and time
        /// </summary>
        /// <returns>string value e.g. "6/2/2006 12:22:06 PM"</returns>
        public string DateAndTime
        {
            get { return DateTime.Now.ToString(); }
        }
        #endregion
        #region Additional additional helper properties

        /// <summary>
        /// Get the current date in short format
        /// </summary>
        /// <returns>string value e.g. "6/2/2006"</returns>
        public string ShortDate
        {
            // Same output as Date.
            get { return DateTime.Now.ToShortDateString(); }
        }
        /// <summary>
        /// Return the current date in long format
        /// </summary>
        /// <returns>string value e.g. "June 2, 2006"</returns>
        public string LongDate
        {
            get { return DateTime.Now.ToLongDateString(); }
        }
        /// <summary>
        /// Get the current time in short format
        /// </summary>
        /// <returns>string value e.g.  "12:22"</returns>
        public string ShortTime
        {
            get { return DateTime.Now.ToShortTimeString(); }
        }
        /// <summary>
        /// Get the current time in extra (long) time format...
        /// </summary>
        /// <returns>string value e.g. "12:22:33"</returns>
        public string LongTime
        {
            get { return DateTime.Now.ToLongTimeString(); }
        }
        /// <summary>
        /// Get the day of the week as a string
        /// </summary>
        /// <returns>string value from DayofWeek enum e.g. Tuesday</returns>
        public string DayOfWeek
        {
            get { return DateTime.Now.DayOfWeek.ToString(); }
        }
        #endregion
        #endregion
        #region object model methods
        /// <summary>
        /// Return the current DateTime
        /// </summary>
        public DateTime Now()
        {
            return DateTime.Now;
        }
        /// <summary>
        /// Return today offset by x days
        /// </summary>
        /// <param name="intOffset">How many days past (negative) or hence (positive)</param>
        /// <returns>A DateTime value</returns>
        public DateTime Today(int intOffset)
        {
            // The result is at midnight; negative offsets go back.
            return DateTime.Today.AddDays(intOffset);
        }
        /// <summary>
        /// Get the date of the start of the week.  By default the week starts on Sunday.
        /// </summary>
        /// <param name="intOffset">0 gets the current week, -1 the week before, +4 the week 4 weeks hence</param>
        /// <returns>The Date of the start of a week (always a Sunday)</returns>
        public DateTime WeekBegin(int intOffset)
        {
            DateTime dateword = DateTime.Today;
            // DayOfWeek counts Sunday as 0, so subtracting it lands on this week's Sunday. For
            // example, Wednesday (3) moves back 3 days, and each offset unit then adds 7 days.
            int intPreOffset = -(int)dateword.DayOfWeek;

            return dateword.AddDays(intPreOffset).AddDays(intOffset*7);
        }
        /// <summary>
        /// Get the date of the start of the Saturday at end of week.  By default the week starts on Sunday.
        /// </summary>
        /// <param name="intOffset">0 gets the current week, -1 the week before, +4 the week 4 weeks hence</param>
        /// <returns>The Date of the end of a week (always a Saturday)</returns>
        public DateTime WeekEnd(int intOffset)
        {
            DateTime dateword = DateTime.Today;
            int intPreOffset = -(int)dateword.DayOfWeek;

            // From Sunday, adding (offset + 1) * 7 - 1 days reaches Saturday: 6 days for offset 0,
            // -1 day for offset -1.
            return dateword.AddDays(intPreOffset).AddDays((intOffset + 1) * 7 - 1);
        }
        /// <summary>
        /// Get the first date of the month (based on the current month)
        /// just by supplying an offset.
        /// </summary>
        /// <param name="intOffset">0 gets the month, -1 the month before, +4 the month 4 months hence</param>
        /// <returns>The first Date of a month</returns>
        public DateTime MonthBegin(int intOffset)
        {
            DateTime dateBegin = DateTime.Now;
            // Starting from day 1 keeps AddMonths from clamping a late day into a shorter month.
            // The time part is midnight even though Now is read.
            DateTime dateMonth = new DateTime(dateBegin.Year, dateBegin.Month, 1);

            return dateMonth.AddMonths(intOffset);
        }
        /// <summary>
        /// Get the date of the last day  of a the month (based on the current month)
        /// just by supplying an offset.
        /// </summary>
        /// <param name="intOffset">0 gets the current month, -1 the month before, +4 the month 4 months hence</param>
        /// <returns>The last date of a month</returns>
        public DateTime MonthEnd(int intOffset)
        {
            DateTime dateBegin = DateTime.Now;
            DateTime dateMonth = new DateTime(dateBegin.Year, dateBegin.Month, 1);

            //shift to next month, then shift to last day of (original) month
            dateMonth = dateMonth.AddMonths(intOffset + 1);

            // For offset 0 this is the first of next month minus one day, so months of 28 to 31
            // days all come out right.
            return dateMonth.AddDays(-1);
        }
        /// <summary>
        /// Get the date of the first day of the year.
        /// </summary>
        /// <param name="intOffset">0 gets the current year, -1 the year before, +4 the year four years hence</param>
        /// <returns>The first Date of a year</returns>
        public DateTime YearBegin(int intOffset)
        {
            // Midnight on the first day of the current year, then shifted by whole years.
            DateTime dateYear = new DateTime(DateTime.Now.Year, 1, 1);

            //shift by the offset in years
            return dateYear.AddYears(intOffset);
        }
        /// <summary>
        /// Get the date of the last day of the year.
        /// </summary>
        /// <param name="intOffset">0 gets the current year, -1 the year before, +4 the year four years hence</param>
        /// <returns>The last Date of a year</returns>
        public DateTime YearEnd(int intOffset)
        {
            DateTime dateYear = new DateTime(DateTime.Now.Year, 1, 1);

            //shift to first day of next year, then back to last day of current year
            dateYear = dateYear.AddYears(intOffset + 1);

            // One day before the following year's first day is always the last day of the offset
            // year.
            return dateYear.AddDays(-1);
        }
        #endregion
    }
}
