/*
 * Maintenance task that shrinks the current process's memory use by setting its maximum working
 * set to its minimum. Any failure is swallowed, and the task sends no start or completion reports
 * to the base task.
 */
using System.Diagnostics;

using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.ApplicationCore.Common.Tasks
{
	public class ReduceUsedMemory : MaintenanceTask
	{
		// Constructors
		public ReduceUsedMemory()
		{
		}

		// MaintenanceTask Implementaion
		public override void Execute(ITaskManager tmOwner, ITaskExecutor teExecutor)
		{
			try
			{
				Process pProcess = Process.GetCurrentProcess();
				pProcess.MaxWorkingSet = pProcess.MinWorkingSet;
			} catch { }
		}

		public override void Abandon()
		{
		}
	}
}
