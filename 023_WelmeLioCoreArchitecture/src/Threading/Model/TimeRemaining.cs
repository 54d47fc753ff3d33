using System;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	/// <summary>
	/// Represents an amount of time remaining from a current position.
	/// </summary>
	public sealed class TimeRemaining
	{
		#region Fields ********************************************************
		private readonly long _lnEndTime;
		#endregion

		#region Constructors **************************************************
		/// <summary>
		/// Create instance of a TimeRemaining object.
		/// </summary>
		/// <param name="nTimeLapse">The amount of time, in milliseconds, to calculate from current point.</param>
		public TimeRemaining(int nTimeLapse)
		{
			// Uses local wall-clock ticks, so a system clock change moves the deadline. A negative
			// lapse gives a deadline that has already passed.
			_lnEndTime = DateTime.Now.Ticks + (nTimeLapse * TimeSpan.TicksPerMillisecond);
		}
		#endregion

		#region Accessors *****************************************************
		/// <summary>
		/// Gets the number of milliseconds remaining from current point.
		/// </summary>
		public int MilliSecondsRemaining
		{
			get
			{
				// Integer division truncates. Example: 15,000 ticks left is 1.5 ms, which reports
				// 1.
				long lnCheck = (_lnEndTime - DateTime.Now.Ticks)/TimeSpan.TicksPerMillisecond;
				// Never negative, so the result can be passed straight to Monitor.Wait.
				if (lnCheck <= 0)
				{
					return 0;
				}

				return (int) lnCheck;
			}
		}

		/// <summary>
		/// Gets the number of ticks remaining from current point.
		/// </summary>
		public long TicksRemaining
		{
			get
			{
				long lnCheck = _lnEndTime - DateTime.Now.Ticks;
				if (lnCheck <= 0)
				{
					return 0;
				}

				return lnCheck;
			}
		}

		/// <summary>
		/// Gets whether time has expired.
		/// <see langword="true"/> when <see cref="MilliSecondsRemaining"/> returns zero.
		/// </summary>
		public bool Expired
		{
			get
			{
				// Can be true while MilliSecondsRemaining is already 0 for the last part of a
				// millisecond; callers should test this, not the count.
				return DateTime.Now.Ticks >= _lnEndTime;
			}
		}
		#endregion
	}
}
