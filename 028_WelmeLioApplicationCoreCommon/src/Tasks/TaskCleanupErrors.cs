/*
 * Maintenance task that deletes files in one folder whose names begin with a date more than 30
 * days before now. Execute wraps the work in the base task's start and completion reports and logs
 * how many files were removed. RemoveOldErrorFiles scans the folder, and ParseFileNameDate with
 * GetGroupValue turns a file name's leading digits into a date.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;

namespace WelmeLio.ApplicationCore.Common.Tasks
{
	public class TaskCleanupErrors : MaintenanceTask
	{
		// Private Fields
		private readonly string _strRootPath = string.Empty;
		/// <summary>
		/// Matches a leading year of 2 to 4 digits, optionally followed by -month and -day, so a
		/// name that starts with year-month-day yields all three parts. Any text after the match is
		/// ignored.
		/// </summary>
		private readonly Regex _reParse = new Regex("^(?<year>\\d{2,4})(-(?<month>\\d{1,2}))?(-(?<day>\\d{1,2}))?", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		// Constructors
		public TaskCleanupErrors(string strRootPath)
		{
			_strRootPath = strRootPath;
		}

		// MaintenanceTask Implementaion
		public override void Execute(ITaskManager tmOwner, ITaskExecutor teExecutor)
		{
			int intRemoved = 0;
			Dispatcher dDispatcher = (Dispatcher)tmOwner;

			base.UpdateStarted();

			try
			{
				AppLog.Output.WriteActivity("Error file cleanup started", "Maintenance");
				intRemoved = RemoveOldErrorFiles(30);
				AppLog.Output.WriteActivity("Error file cleanup complete - " + intRemoved.ToString() + " files removed", "Maintenance");
				base.UpdateComplete();
			} catch (Exception excep)
			{
				AppLog.Output.WriteError("Error file cleanup", "Maintenance", excep);
				// The caught exception is handed to the base task, so the run is recorded as
				// finished with that failure.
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
		public int RemoveOldErrorFiles(int intPeriodCount)
		{
			int intRemoved = 0;

			if (Directory.Exists(_strRootPath))
			{
				string[] rgFiles = null;
				int intIndex = 0;
				string strPathSpec = null;
				TimeSpan tsDelete = TimeSpan.FromDays(intPeriodCount);
				DateTime dtCurrent = DateTime.Now;
				DateTime dtNameTime = default(DateTime);

				rgFiles = Directory.GetFiles(_strRootPath);

				// Because base.Running is checked on each pass, the scan stops early once the task
				// is no longer running. Files deleted before that point stay deleted.
				for (; intIndex < rgFiles.Length && base.Running; intIndex++)
				{
					strPathSpec = rgFiles[intIndex];
					dtNameTime = ParseFileNameDate(Path.GetFileName(strPathSpec));
					
					// MinValue marks names without a usable date, so those files are kept. With a
					// period of 30, a file is deleted only when now is strictly more than 30 days
					// after midnight of its name date.
					if (dtNameTime > DateTime.MinValue && dtCurrent - dtNameTime > tsDelete)
					{
						// A file that cannot be deleted is skipped and not counted.
						try
						{
							File.Delete(strPathSpec);
							intRemoved++;
						} catch { }
					}
				}
			}

			return intRemoved;
		}
	
		// Private Methods
		private DateTime ParseFileNameDate(string strFileName)
		{
			int intYear = 0;
			int intMonth = 0;
			int intDay = 0;
			Match mtcName = null;

			mtcName = _reParse.Match(strFileName);

			if (mtcName.Success)
			{
				intYear = GetGroupValue(mtcName, "year");
				intMonth = GetGroupValue(mtcName, "month");
				intDay = GetGroupValue(mtcName, "day");

				try
				{
					// A missing month or day comes through as 0, which DateTime rejects, so only
					// names with a year, month and day produce a date. Out-of-range parts such as
					// month 13 also end up as MinValue.
					return new DateTime(intYear, intMonth, intDay, 0, 0, 0);
				}catch { }
			}

			return DateTime.MinValue;
		}

		private int GetGroupValue(Match mtcName, string strName)
		{
			Group grpItem = mtcName.Groups[strName];

			if (grpItem.Length > 0)
			{
				try
				{
					return int.Parse(grpItem.Value);
				} catch { }
			}

			// Returns 0 when the named group did not take part in the match.
			return 0;
		}
	}
}
