/*
 * Runs queued ITaskDispatch jobs on a lowest-priority worker thread that runs only while the
 * dispatcher is enabled and has work. QueueTask pushes onto the inherited task list and starts the
 * thread when enabled. OnIdle stops the thread once the list drains, and toggling Enabled starts
 * or stops it to match. Lookups and cancellation match on the exact runtime type of each task's
 * execution object, so derived types do not match.
 */
using System;
using WelmeLio.Core.Threading;
using WelmeLio.Core.Threading.Executor;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
	internal class Dispatcher : ThreadQueue<ITaskDispatch, ExecutorThread<ITaskDispatch>>
	{
		internal Dispatcher ( Background background )
		{
			Thread_Priority = System.Threading.ThreadPriority.Lowest;
			_bgOwner = background;
		}

		public Background Owner
		{
			get
			{
				return _bgOwner;
			}
		}

		public bool Enabled
		{
			get
			{
				return _bEnabled;
			}
			set
			{
				if ( value != _bEnabled )
				{
					_bEnabled = value;
					if ( _bEnabled )
					{
						// Re-enabling starts the thread only if tasks were queued while it was
						// disabled; otherwise the next QueueTask starts it.
						if ( TasksQueued > 0 )
						{
							Thread_Start ();
						}
					}
					else
					{
						Thread_Stop ();
					}
				}
			}
		}

		public bool IsTaskRunning ( Type typeTask )
		{
			return IsTaskInProcess ( delegate ( ITaskDispatch test )
				{
					return test.ExecutionObject.GetType () == typeTask;
				},
				true );
		}

		public void CancelTask ( Type typeTask )
		{
			KillTask ( delegate ( ITaskDispatch test )
			{
				return test.ExecutionObject.GetType () == typeTask;
			} );
		}

		public void ClearTasks ()
		{
			KillTask ( delegate ( ITaskDispatch test )
			{
				return true;
			} );
		}

		internal void QueueTask ( ITaskDispatch task )
		{
			Task_List.Push ( task );
			//if the thread isn't running yet, get it running..
			if ( _bEnabled )
			{
				Thread_Start ();
			}
		}

		protected override int OnIdle ()
		{
			//haven't received any tasks in a while, just stop the thread now
			if ( 0 == TasksQueued )
			{
				Thread_Stop ();
			}
			return base.OnIdle ();
		}

		private readonly Background _bgOwner;
		private bool _bEnabled;
	}
}
