/*
 * Repeats at a fixed interval, with run times at whole multiples of the interval counted from tick
 * zero of DateTime. The next run is the first multiple at or after the anchor, and
 * TimeUntilNextRun gives its distance from the current clock in milliseconds, capped at
 * Int32.MaxValue.
 */
namespace WelmeLio.Core.Threading.Model
	{
	using System;
	using System.Text;

	public class SchedulePulse : ISchedule
		{
		private Boolean m_bEnabled = true;
		private TimeSpan m_tsRepeatInterval = TimeSpan.Zero;

		public SchedulePulse(TimeSpan tsRepeatInterval)
			{
			m_tsRepeatInterval = tsRepeatInterval;
			}

		public Boolean Enabled
			{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
			}

		public TimeSpan RepeatInterval
			{
			get { return m_tsRepeatInterval; }
			}

		public Int32 TimeUntilNextRun(DateTime dtAnchor)
			{
			DateTime dtStart = new DateTime();
			dtStart = GetStartTime(dtAnchor);
			return (Int32)Math.Min(Int32.MaxValue, (dtStart - DateTime.Now).TotalMilliseconds);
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
			sbResult.Append('\t', intIndent + 1); sbResult.Append("Repeat Interval:"); sbResult.Append('\t');
			sbResult.AppendFormat("{0:00}:{1:00}:{2:00}", m_tsRepeatInterval.Hours, m_tsRepeatInterval.Minutes, m_tsRepeatInterval.Seconds);
			sbResult.AppendLine();
			return sbResult.ToString();
			}

		private DateTime GetStartTime(DateTime dtAnchor)
			{
			Int64 intIntervals = 0;
			Int64 lngTicks = 0;

			// The interval is a divisor here, so it must be non-zero. E.g. 15 min with anchor
			// 10:20 floors to 10:15, then moves on to 10:30; an anchor of exactly 10:30 stays
			// 10:30.
			intIntervals = dtAnchor.Ticks / this.m_tsRepeatInterval.Ticks;
			lngTicks = intIntervals * this.m_tsRepeatInterval.Ticks;

			//	We want next odd runtime
			//
			if (lngTicks < dtAnchor.Ticks)
				{ lngTicks += this.m_tsRepeatInterval.Ticks; }

			return new DateTime(lngTicks);
			}
		}
	}
