/*
 * Computes the next run time for a task that fires once per calendar period (a minute, hour, day,
 * week or month) at a fixed offset from the period's start. TimeUntilNextRun takes the anchor,
 * which is the task's last start, and finds the period containing it with GetStartTime. It then
 * adds the offset, or rolls to the next period through MovePeriod, and returns the gap from now in
 * milliseconds. A negative result means the run is already due.
 */
using System;
using System.Text;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	public class SchedulePeriodic : ISchedule
	{
		public enum Interval
		{
			Minute,
			Hour,
			Day,
			Week,
			Month
		}

		private static readonly decimal c_decMilliSecondsPerMinute = 60000;
		private static readonly decimal c_decMilliSecondsPerHour = 3600000;
		private static readonly decimal c_decMilliSecondsPerDay = 86400000;

		private bool _bEnabled = true;
		private Interval _invInterval = Interval.Hour;
		private TimeSpan _tsOffset = TimeSpan.Zero;

		public SchedulePeriodic(Interval invInterval, TimeSpan tsOffset)
		{
			_invInterval = invInterval;
			_tsOffset = tsOffset;
		}

		public bool Enabled
		{
			get { return _bEnabled; }
			set { _bEnabled = value; }
		}

		public Interval RunInterval => _invInterval;
		public TimeSpan Offset => _tsOffset;

		public int TimeUntilNextRun(DateTime dtAnchor)
		{
			// Capped at int.MaxValue before the cast so that a far-off monthly run cannot overflow
			// the int; past times come out negative.
			return (int)Math.Min(int.MaxValue, (GetStartTime(dtAnchor, bNext: true) - DateTime.Now).TotalMilliseconds);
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
			strText.Append(_invInterval.ToString());
			strText.AppendLine();

			strText.Append('\t', intIndent + 1);
			strText.Append("Offset:");
			strText.Append('\t');
			strText.AppendFormat("{0:00}:{1:00}:{2:00}:{3:00}", _tsOffset.Days, _tsOffset.Hours, _tsOffset.Minutes, _tsOffset.Seconds);
			strText.AppendLine();

			return strText.ToString();
		}

		private DateTime GetStartTime(DateTime dtAnchor, bool bNext)
		{
			DateTime dtStart;

			// Each case truncates the anchor to the start of its period; Hour is also the fallback
			// for any other enum value.
			switch (_invInterval)
			{
				case Interval.Minute:
					dtStart = new DateTime(dtAnchor.Year, dtAnchor.Month, dtAnchor.Day, dtAnchor.Hour, dtAnchor.Minute, 0);
					break;
				case Interval.Hour:
				default:
					dtStart = new DateTime(dtAnchor.Year, dtAnchor.Month, dtAnchor.Day, dtAnchor.Hour, 0, 0);
					break;
				case Interval.Day:
					dtStart = dtAnchor.Date;
					break;
				case Interval.Week:
					// DayOfWeek counts Sunday as 0, so weeks start on Sunday: a Wednesday anchor
					// steps back 3 days.
					dtStart = dtAnchor.Date.AddDays(-1 * (int)dtAnchor.DayOfWeek);
					break;
				case Interval.Month:
					dtStart = new DateTime(dtAnchor.Year, dtAnchor.Month, 1);
					break;
			}

			// Example with Hour and a 15 minute offset: anchor 10:20 is 20 minutes past 10:00,
			// beyond the offset, so the next run is 11:15, and anchor 10:10 gives 10:15. An anchor
			// exactly at 10:15 is not past the offset and returns 10:15 itself, which is why the
			// stamped last start is 1 ms later than the real start.
			if ((dtAnchor - dtStart) > _tsOffset)
			{//Past offset time for this period
				if (bNext)
				{//Looking for next event, move period up
					dtStart = MovePeriod(dtStart, 1) + _tsOffset;
				}
				else
				{//Looking for last event, move down a
					dtStart += _tsOffset;
				}
			}
			else
			{//Before the offset time for this period
				if (bNext)
				{
					dtStart += _tsOffset;
				}
				else
				{
					dtStart = MovePeriod(dtStart, -1) + _tsOffset;
				}
			}

			return dtStart;
		}

		/// <summary>
		/// Steps a period start by whole periods; months use AddMonths, which from the 1st never
		/// clamps to a shorter month.
		/// </summary>
		private DateTime MovePeriod(DateTime dtMove, int intMovement)
		{
			DateTime dtNew;

			switch (_invInterval)
			{
				case Interval.Minute:
					dtNew = dtMove.AddMinutes(intMovement);
					break;
				case Interval.Hour:
				default:
					dtNew = dtMove.AddHours(intMovement);
					break;
				case Interval.Day:
					dtNew = dtMove.AddDays(intMovement);
					break;
				case Interval.Week:
					dtNew = dtMove.AddDays(intMovement * 7);
					break;
				case Interval.Month:
					dtNew = dtMove.AddMonths(intMovement);
					break;
			}

			return dtNew;
		}
		private TimeSpan GetMaxShift(DateTime dtSource)
		{
			decimal decResult;

			switch (_invInterval)
			{
				case Interval.Minute:
					decResult = c_decMilliSecondsPerMinute;
					break;
				case Interval.Hour:
				default:
					decResult = c_decMilliSecondsPerHour;
					break;
				case Interval.Day:
					decResult = c_decMilliSecondsPerDay;
					break;
				case Interval.Week:
					decResult = 7 * c_decMilliSecondsPerDay;
					break;
				case Interval.Month:
					decResult = c_decMilliSecondsPerDay * DateTime.DaysInMonth(dtSource.Year, dtSource.Month);
					break;
			}

			return TimeSpan.FromMilliseconds((double)decResult);
		}

	}
}
