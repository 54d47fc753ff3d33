/*
 * Schedules runs at fixed intervals aligned to multiples of the interval counted from
 * DateTime.MinValue, so a 15 minute pulse fires at :00, :15, :30 and :45 whatever the last start
 * was.
 */
using System;
using System.Text;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	public class SchedulePulse : ISchedule
	{
		private bool _bEnabled = true;
		private TimeSpan _tsRepeatInterval = TimeSpan.Zero;

		public SchedulePulse(TimeSpan tsRepeatInterval)
		{
			_tsRepeatInterval = tsRepeatInterval;
		}

		public bool Enabled
		{
			get { return _bEnabled; }
			set { _bEnabled = value; }
		}

		public TimeSpan RepeatInterval => _tsRepeatInterval;

		public int TimeUntilNextRun(DateTime dtAnchor)
		{
			// The gap from now in milliseconds, capped at int.MaxValue; zero or negative means
			// due.
			return (int)Math.Min(int.MaxValue, (GetStartTime(dtAnchor) - DateTime.Now).TotalMilliseconds);
		}

		public bool IsRunable()
		{
			return _bEnabled;
		}

		public override string ToString()
		{
			return ToString(0);
		}

		public string ToString(int intIndent)
		{
			StringBuilder strText = new StringBuilder();

			strText.Append('\t', intIndent);
			strText.AppendLine("Schedule");

			strText.Append('\t', intIndent + 1);
			strText.Append("Enabled:");
			strText.Append('\t');
			strText.AppendLine(_bEnabled ? "Yes" : "No");

			strText.Append('\t', intIndent + 1);
			strText.Append("Repeat Interval:");
			strText.Append('\t');
			strText.AppendFormat("{0:00}:{1:00}:{2:00}", _tsRepeatInterval.Hours, _tsRepeatInterval.Minutes, _tsRepeatInterval.Seconds);
			strText.AppendLine();

			return strText.ToString();
		}

		private DateTime GetStartTime(DateTime dtAnchor)
		{
			long lngTicks = 0;

			// Rounds the anchor up to the next interval boundary: with 15 minutes, 10:07 becomes
			// 10:15 while 10:15 exactly stays. The interval must be non-zero or the division
			// throws.
			lngTicks = ((dtAnchor.Ticks / _tsRepeatInterval.Ticks) * _tsRepeatInterval.Ticks);
			if (lngTicks < dtAnchor.Ticks)
			{
				lngTicks += _tsRepeatInterval.Ticks;
			}

			return new DateTime(lngTicks);
		}
	}
}
