/*
 * Describes a repeating run tied to calendar periods, one per minute, hour, day, week or month, at
 * a set offset into each period. GetStartTime truncates the anchor to the start of its period and
 * places the run at start plus offset in that period or the adjacent one, while MovePeriod steps
 * whole periods. TimeUntilNextRun turns the next such time into milliseconds from the current
 * clock. Enabled only decides whether the schedule reports itself runnable.
 */
namespace WelmeLio.Core.Threading.Model
	{
	using System;
	using System.Text;

	public class SchedulePeriodic : ISchedule
		{
		public enum Interval : int
			{
			Minute,
			Hour,
			Day,
			Week,
			Month
			}

		private Boolean m_bEnabled = true;
		private readonly Interval m_invInterval = Interval.Hour;
		private TimeSpan m_tsOffset = TimeSpan.Zero;

		public SchedulePeriodic(Interval invInterval, TimeSpan tsOffset)
			{
			m_invInterval = invInterval;
			m_tsOffset = tsOffset;
			}

		public Boolean Enabled
			{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
			}

		public Interval RunInterval
			{
			get { return m_invInterval; }
			}

		public TimeSpan Offset
			{
			get { return m_tsOffset; }
			}

		/// <summary>
		/// Measured from DateTime.Now, not from the anchor, so an old anchor can give a negative
		/// result; the double is clamped to the Int32 range before the cast.
		/// </summary>
		public Int32 TimeUntilNextRun(DateTime dtAnchor)
			{
			Double dblMilliSeconds = (GetStartTime(dtAnchor, true) - DateTime.Now).TotalMilliseconds;
			return (Int32)Math.Max(Int32.MinValue, Math.Min(Int32.MaxValue, dblMilliSeconds));
			}

		public Boolean IsRunable()
			{
			return m_bEnabled;
			}

		public override string ToString()
			{
			return ToString(0);
			}

		public string ToString(Int32 intIndent)
			{
			StringBuilder sbResult = new StringBuilder();
			sbResult.Append('\t', intIndent); sbResult.AppendLine("Schedule");
			sbResult.Append('\t', intIndent + 1); sbResult.Append("Enabled:"); sbResult.Append('\t'); sbResult.AppendLine(m_bEnabled ? "Yes" : "No");
			sbResult.Append('\t', intIndent + 1); sbResult.Append("Repeat Interval:"); sbResult.Append('\t'); sbResult.Append(m_invInterval.ToString()); sbResult.AppendLine();
			sbResult.Append('\t', intIndent + 1); sbResult.Append("Offset:"); sbResult.Append('\t');
			// Offset prints as days:hours:minutes:seconds, e.g. 1 day 2 h 3 min 4 s gives
			// 01:02:03:04.
			sbResult.AppendFormat("{0:00}:{1:00}:{2:00}:{3:00}", m_tsOffset.Days, m_tsOffset.Hours, m_tsOffset.Minutes, m_tsOffset.Seconds);
			sbResult.AppendLine();
			return sbResult.ToString();
			}

		/// <summary>
		/// With bNext, the run falls in this period when the anchor is at or before start plus
		/// offset, otherwise in the next. E.g. hourly with a 15 min offset: anchor 10:10 gives
		/// 10:15, 10:15 gives 10:15, 10:20 gives 11:15. Without bNext, an anchor exactly at the
		/// offset resolves to the previous period.
		/// </summary>
		private DateTime GetStartTime(DateTime dtAnchor, Boolean bNext)
			{
			DateTime dtStart;

			switch (m_invInterval)
				{
				case Interval.Minute:
					dtStart = new DateTime(dtAnchor.Year, dtAnchor.Month, dtAnchor.Day,
						dtAnchor.Hour, dtAnchor.Minute, 0);
					break;
				case Interval.Day:
					dtStart = dtAnchor.Date;
					break;
				case Interval.Week:
					// DayOfWeek counts Sunday as 0, so weeks start at Sunday midnight; a Wednesday
					// anchor steps back three days.
					dtStart = dtAnchor.Date.AddDays(-1 * (Int32)dtAnchor.DayOfWeek);
					break;
				case Interval.Month:
					dtStart = new DateTime(dtAnchor.Year, dtAnchor.Month, 1);
					break;
				default:
					dtStart = new DateTime(dtAnchor.Year, dtAnchor.Month, dtAnchor.Day,
						dtAnchor.Hour, 0, 0);
					break;
				}

			TimeSpan tsShift = dtAnchor - dtStart;
			if (tsShift > m_tsOffset)
				{
				if (bNext)
					{ dtStart = MovePeriod(dtStart, 1) + m_tsOffset; }
				else
					{ dtStart += m_tsOffset; }
				}
			else if (bNext)
				{
				dtStart += m_tsOffset;
				}
			else
				{
				dtStart = MovePeriod(dtStart, -1) + m_tsOffset;
				}
			return dtStart;
			}

		private DateTime MovePeriod(DateTime dtMove, Int32 intMovement)
			{
			DateTime dtResult;
			switch (m_invInterval)
				{
				case Interval.Minute:
					dtResult = dtMove.AddMinutes(intMovement);
					break;
				case Interval.Day:
					dtResult = dtMove.AddDays(intMovement);
					break;
				case Interval.Week:
					dtResult = dtMove.AddDays(intMovement * 7);
					break;
				case Interval.Month:
					dtResult = dtMove.AddMonths(intMovement);
					break;
				default:
					dtResult = dtMove.AddHours(intMovement);
					break;
				}
			return dtResult;
			}

		private static readonly Decimal c_decMilliSecondsPerMinute = 60 * 1000;
		private static readonly Decimal c_decMilliSecondsPerHour = 60 * 60 * 1000;
		private static readonly Decimal c_decMilliSecondsPerDay = 24 * 60 * 60 * 1000;

		/// <summary>
		/// Length of one period for dtSource; a month uses its own day count, e.g. 30 days gives
		/// 2,592,000,000 ms.
		/// </summary>
		private TimeSpan GetMaxShift(DateTime dtSource)
			{
			Decimal decValue;
			switch (m_invInterval)
				{
				case Interval.Minute:
					decValue = c_decMilliSecondsPerMinute;
					break;
				case Interval.Day:
					decValue = c_decMilliSecondsPerDay;
					break;
				case Interval.Week:
					decValue = c_decMilliSecondsPerDay * 7;
					break;
				case Interval.Month:
					decValue = c_decMilliSecondsPerDay * DateTime.DaysInMonth(dtSource.Year, dtSource.Month);
					break;
				default:
					decValue = c_decMilliSecondsPerHour;
					break;
				}

			return TimeSpan.FromMilliseconds((Double)decValue);
			}

		}
	}
