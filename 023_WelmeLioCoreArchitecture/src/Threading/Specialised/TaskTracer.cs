/*
 * Test task that waits a fixed or random number of milliseconds. It writes a trace line at
 * creation, start, stop and abandonment, tagged with the time, the thread name and a per-instance
 * ID counted from 0.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using WelmeLio.Core.Architecture.Threading.Model;

namespace WelmeLio.Core.Architecture.Threading.Specialised
{
	public class TaskTracer : ITask
	{
		private static int s_intTaskID = -1;

		private readonly int _intID;
		private readonly int _intRunTime;

		private readonly object _syncLock = new object();
		private bool _bRunning = false;

		public TaskTracer() : this(100)
		{ }

		public TaskTracer(int intRunTime)
		{
			_intRunTime = intRunTime;
			_intID = GetNextID();

			OutputMessage("Created (" + _intRunTime.ToString() + ")");
		}

		public TaskTracer(int intRangeStart, int intRangeEnd)
		{
			// Seeded from the current time in whole seconds; Next excludes intRangeEnd.
			Random rndPause = new Random((int)(DateTime.Now.Ticks / 10000000));
			_intRunTime = rndPause.Next(intRangeStart, intRangeEnd);

			_intID = GetNextID();

			OutputMessage("Created (" + _intRunTime.ToString() + ")");
		}

		public override string ToString()
		{
			return _intID.ToString();
		}

		private static int GetNextID()
		{
			s_intTaskID++;
			return s_intTaskID;
		}

		#region ITask Members

		void ITask.Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
		{
			lock (_syncLock)
			{
				_bRunning = true;

				OutputMessage("Execute start");
				// Wait releases the lock while pausing, so IsExecuting can still read true and
				// Abandon can take the lock; Abandon's Pulse wakes this wait before _intRunTime
				// ends.
				Monitor.Wait(_syncLock, _intRunTime);
				OutputMessage("Execute stop");

				_bRunning = false;
			}
		}

		bool ITask.IsExecuting()
		{
			lock (_syncLock)
			{
				return _bRunning;
			}
		}

		void ITask.Abandon()
		{
			lock (_syncLock)
			{
				OutputMessage("Execute abandoned");
				// Has no effect unless Execute is waiting; the flag is left for Execute to clear.
				Monitor.Pulse(_syncLock);
			}
		}
		#endregion

		private void OutputMessage(string strMessage)
		{
			StringBuilder strLine = new StringBuilder();

			strLine.AppendFormat("{0:HH:mm:ss.fff}", DateTime.Now);
			strLine.Append("\t[");
			strLine.Append(Thread.CurrentThread.Name);
			strLine.Append("]\t");
			strLine.Append(_intID.ToString());
			strLine.Append("\t");
			strLine.Append(strMessage);

			Trace.WriteLine(strLine.ToString());
		}

	}
}
