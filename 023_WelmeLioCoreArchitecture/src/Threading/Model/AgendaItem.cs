using System;

namespace WelmeLio.Core.Architecture.Threading.Model
{
	public class AgendaItem<TRun> where TRun : ITask
	{
		private DateTime _dtLastStart;
		private ISchedule _scDiary;
		private TRun _tRun;
		private TimeSpan _tsMaxRunTime = TimeSpan.Zero;

		internal AgendaItem(ISchedule scDiary, TimeSpan txMaxRunTime, TRun tRun)
		{
			// Initialising the last start to now means the first run is counted from construction
			// time, not from the epoch.
			_dtLastStart = DateTime.Now;
			_scDiary = scDiary;
			_tRun = tRun;
			_tsMaxRunTime = txMaxRunTime;
		}

		public DateTime LastStart => _dtLastStart;
		public ISchedule Adjenda => _scDiary;
		public TimeSpan MaxRunTime => _tsMaxRunTime;
		public TRun Task => _tRun;

		internal int TimeUntilEnd()
		{
			if (_tsMaxRunTime == TimeSpan.Zero)
			{//No time out set, return a number that will never be hit
				return int.MaxValue;
			}
			// The result is negative once the task has overrun. Example: started at 10:00:00 with
			// a 30 s limit, at 10:00:40 this returns -10000.
			return (int)((_dtLastStart + _tsMaxRunTime) - DateTime.Now).TotalMilliseconds;
		}

		internal void StampLastStart()
		{
			//Add 1 ms to ensure the next look doesn't start a new task
			_dtLastStart = DateTime.Now + TimeSpan.FromMilliseconds(1);
		}

		internal void StampLastStart(DateTime dtStamp)
		{
			//Add 1 ms to ensure the next look doesn't start a new task
			_dtLastStart = dtStamp + TimeSpan.FromMilliseconds(1);
		}

		internal void UpdateSchedule(ISchedule scDiary)
		{
			if (scDiary == null)
			{
				throw new ArgumentException("Schedule cannot be null.");
			}

			_scDiary = scDiary;
		}
	}
}
