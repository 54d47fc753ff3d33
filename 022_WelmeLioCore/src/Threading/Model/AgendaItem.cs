/*
 * Pairs a task with the schedule that decides when it runs, the time it last started and an
 * optional limit on how long a run may last.
 */
namespace WelmeLio.Core.Threading.Model
	{
	using System;
	using WelmeLio.Core.Threading.Executor;
	using WelmeLio.Core.Threading.General;

	public class AgendaItem<TRun>
		where TRun : ITask
		{
		private DateTime _dtLastStart;
		private ISchedule _scDiary;
		private readonly TRun _tRun;
		private readonly TimeSpan _tsMaxRunTime = TimeSpan.Zero;

		internal AgendaItem(ISchedule scDiary, TimeSpan txMaxRunTime, TRun tRun)
			{
			_dtLastStart = DateTime.Now;
			_scDiary = scDiary;
			_tRun = tRun;
			_tsMaxRunTime = txMaxRunTime;
			}

		public DateTime LastStart
			{
			get { return _dtLastStart; }
			}

		public ISchedule Adjenda
			{
			get { return _scDiary; }
			}

		public TimeSpan MaxRunTime
			{
			get { return _tsMaxRunTime;	}	
			}

		public TRun Task
			{
			get { return _tRun; }
			}

		/// <summary>
		/// Milliseconds left before LastStart plus MaxRunTime, negative once exceeded; a zero
		/// MaxRunTime means no limit and yields Int32.MaxValue. E.g. a 30 s limit stamped 10 s ago
		/// gives about 20000.
		/// </summary>
		internal Int32 TimeUntilEnd()
			{
			if (_tsMaxRunTime == TimeSpan.Zero)
				{ return Int32.MaxValue; }
			DateTime dtEnd = _dtLastStart + _tsMaxRunTime;
			return (Int32)(dtEnd - DateTime.Now).TotalMilliseconds;
			}

		internal void StampLastStart()
			{
			_dtLastStart = DateTime.Now + TimeSpan.FromMilliseconds(1);
			}

		internal void StampLastStart(DateTime dtStamp)
			{
			_dtLastStart = dtStamp + TimeSpan.FromMilliseconds(1);
			}

		/// <summary>
		/// Rejects null with ArgumentException.
		/// </summary>
		internal void UpdateSchedule(ISchedule scDiary)
			{
			if (scDiary == null)
				{ throw new ArgumentException("Schedule cannot be null."); }
			_scDiary = scDiary; 
			}
		}
	}
