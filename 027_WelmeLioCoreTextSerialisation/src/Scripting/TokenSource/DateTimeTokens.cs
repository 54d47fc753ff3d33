/*
 * Exposes the local clock as tokens. Its string properties are formatted with the current
 * culture's patterns, and its methods return DateTime values moved by days, weeks, months or
 * years.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Scripting.TokenSource
{
    public class DateTimeTokens
    {
        // Properties
        public string Date
        {
            get
            {
                // Date and ShortDate give identical text, as do Time and ShortTime.
                return DateTime.Now.ToShortDateString();
            }
        }
        public string Time
        {
            get
            {
                return DateTime.Now.ToShortTimeString();
            }
        }
        public string DateAndTime
        {
            get
            {
                return DateTime.Now.ToString();
            }
        }
        public string ShortDate
        {
            get
            {
                return DateTime.Now.ToShortDateString();
            }
        }
        public string LongDate
        {
            get
            {
                return DateTime.Now.ToLongDateString();
            }
        }
        public string ShortTime
        {
            get
            {
                return DateTime.Now.ToShortTimeString();
            }
        }
        public string LongTime
        {
            get
            {
                return DateTime.Now.ToLongTimeString();
            }
        }
        public string DayOfWeek
        {
            get
            {
                return DateTime.Now.DayOfWeek.ToString();
            }
        }
        // Methods
        public DateTime Now()
        {
            // Keeps the time of day; the methods below all return midnight.
            return DateTime.Now;
        }
        public DateTime Today(int intOffset)
        {
            // The offset is in days and may be negative: -1 gives midnight yesterday.
            return DateTime.Today.AddDays(intOffset);
        }
        public DateTime WeekBegin(int intOffset)
        {
            DateTime dtNow = DateTime.Today;
            // DayOfWeek counts from Sunday as 0, so subtracting it reaches this week's Sunday; on
            // a Wednesday (3) that is three days back. The offset then moves in whole weeks.
            return dtNow.AddDays(-1 * ((int) dtNow.DayOfWeek)).AddDays(intOffset * 7);
        }
        public DateTime WeekEnd(int intOffset)
        {
            DateTime dtNow = DateTime.Today;
            // Starting from that Sunday, adding (offset + 1) * 7 - 1 days lands on a Saturday:
            // offset 0 adds 6 days and offset 1 adds 13.
            return dtNow.AddDays(-1 * ((int)dtNow.DayOfWeek)).AddDays((intOffset + 1) * 7 - 1);
        }
        public DateTime MonthBegin(int intOffset)
        {
            DateTime dtNow = DateTime.Now;
            DateTime dtMonth = new DateTime(dtNow.Year, dtNow.Month, 1);
            // Building the date with day 1 drops the time, so the result is midnight on the first
            // of the month, moved by whole months.
            return dtMonth.AddMonths(intOffset);
        }
        public DateTime MonthEnd(int intOffset)
        {
            DateTime dtNow = DateTime.Now;
            DateTime dtMonth = new DateTime(dtNow.Year, dtNow.Month, 1);
            dtMonth = dtMonth.AddMonths(intOffset + 1);
            // The first day of the following month, less one day, is the last day of the target
            // month. With offset 0 in a 30-day month this gives the 30th, and February needs no
            // special case.
            return dtMonth.AddDays(-1);
        }
        public DateTime YearBegin(int intOffset)
        {
            DateTime dtNow = DateTime.Now;
            DateTime dtYear = new DateTime(dtNow.Year, 1, 1);
            return dtYear.AddYears(intOffset);
        }
        public DateTime YearEnd(int intOffset)
        {
            DateTime dtNow = DateTime.Now;
            DateTime dtYear = new DateTime(dtNow.Year, 1, 1);
            dtYear = dtYear.AddYears(intOffset + 1);
            // The first of January of the following year, less one day, gives 31 December of the
            // target year.
            return dtYear.AddDays(-1);
        }
    }
}
