/*
 * Maintenance task that deletes log files whose name-encoded date falls outside a retention window
 * of 60 periods. The PeriodicFileName it is given supplies the directory, the period length and
 * the name parsing. Execute reports the start, logs the number removed, and reports completion or
 * the caught exception to the base task.
 */
using System;
using System.IO;

using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.ApplicationCore.Common.Tasks
{
	public class TaskCleanupLogs : MaintenanceTask
	{
		// Private Fields
		private readonly PeriodicFileName _periodicFileName;

		// Constructors
		public TaskCleanupLogs(PeriodicFileName periodicFileName)
		{
			_periodicFileName = periodicFileName;
		}

		// MaintenanceTask Implementaion
		public override void Execute(ITaskManager tmOwner, ITaskExecutor teExecutor)
		{
			Dispatcher dDispatcher = (Dispatcher)tmOwner;
			int intRemoved = 0;

			base.UpdateStarted();

			try
			{
				AppLog.Output.WriteActivity("Log file cleanup started", "Maintenance");
				intRemoved = RemoveOldLogFiles(60);
				AppLog.Output.WriteActivity("Log file cleanup complete - " + intRemoved.ToString() + " files removed", "Maintenance");
				base.UpdateComplete();
			} catch (Exception excep)
			{
				AppLog.Output.WriteError("Log file cleanup", "Maintenance", excep);
				base.UpdateComplete(excep);
			}
		}

		public override void Abandon()
		{
			lock (SyncObject)
			{
			}
		}

		// Public Methods
		public int RemoveOldLogFiles(int intPeriodCount)
		{
			int intRemoved = 0;
			string[] rgFiles = null;
			int intIndex = 0;
			string strPathSpec = null;
			// The window's length depends on the PeriodicFileName's period, so 60 here counts its
			// periods, not days.
			TimeSpan tsDelete = _periodicFileName.GetWindow(intPeriodCount);
			DateTime dtCurrent = DateTime.Now;
			DateTime dtNameTime = default(DateTime);

			// If the directory does not exist, Directory.GetFiles throws; Execute catches this and
			// reports it as a failed run.
			rgFiles = Directory.GetFiles(_periodicFileName.MakeDirectoryName(true));

			// Unlike the error cleanup, this loop does not check Running, so once started it goes
			// through every listed file.
			for (; intIndex < rgFiles.Length; intIndex++)
			{
				strPathSpec = rgFiles[intIndex];
				dtNameTime = _periodicFileName.ParseFileNameDate(Path.GetFileName(strPathSpec));
				
				// Names the parser cannot date come back as MinValue and are kept. A file is
				// removed only when it is strictly older than the window.
				if (dtNameTime > DateTime.MinValue && dtCurrent - dtNameTime > tsDelete)
				{
					try
					{
						File.Delete(strPathSpec);
						intRemoved++;
					} catch { }
				}
			}

			return intRemoved;
		}
	}
}
