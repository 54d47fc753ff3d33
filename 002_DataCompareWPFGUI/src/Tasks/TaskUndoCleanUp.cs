/*
 * Deletes undo folders in the background. With a DocumentID it removes only that document's folder
 * under the directory. Without one it removes every subfolder created more than HoursToKeep hours
 * ago, counting each successful delete in the reply. Folders that fail to delete are skipped
 * silently.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.IO;

namespace DataCompare.WPFGUI.Tasks
{
    public class TaskUndoCleanUp : IAsynAction<UndoCleanUpMessage, UndoCleanUpReply>
    {
        public TaskUndoCleanUp()
        {
        }

        public void Initialise(Monitor<UndoCleanUpMessage, UndoCleanUpReply> monitor)
        {
        }

        public void Execute(Monitor<UndoCleanUpMessage, UndoCleanUpReply> monitor)
        {
            // The reply starts at zero removals, so an early return reports no deletions.
            monitor.Result = new UndoCleanUpReply
            {
                DirectoryPath = monitor.Parameter.DirectoryPath,
                DirectoriesRemoved = 0
            };
            RemoveOldLocations(monitor);
        }

        public void Abandon()
        {
        }

        public void RemoveOldLocations(Monitor<UndoCleanUpMessage, UndoCleanUpReply> monitor)
        {
            // A missing root directory ends the task with zero removals.
            if (!Directory.Exists(monitor.Parameter.DirectoryPath))
            {
                return;
            }

            int i = 0;
            string[] strDirectories;
            var timePeriod = TimeSpan.FromHours(monitor.Parameter.HoursToKeep);
            var timeNow = DateTime.Now;
            string strDirectory;

            // The age limit does not apply here: the document's folder is deleted whatever its
            // age, and no other folder is touched.
            if (!string.IsNullOrEmpty(monitor.Parameter.DocumentID))
            {
                strDirectory = Path.Combine(monitor.Parameter.DirectoryPath, monitor.Parameter.DocumentID);

                if (Directory.Exists(strDirectory))
                {
                    try
                    {
                        Directory.Delete(strDirectory, true);
                        monitor.Result.DirectoriesRemoved++;
                    }
                    catch { }
                }
                return;
            }
            strDirectories = Directory.GetDirectories(monitor.Parameter.DirectoryPath);

            // Running is checked before each folder, so stopping the task ends the sweep between
            // deletions.
            while ((i < strDirectories.Length) && (monitor.Running))
            {
                strDirectory = strDirectories[i];
                // Age is measured from the directory's creation time.
                var timeFile = File.GetCreationTime(strDirectory);

                // With HoursToKeep of 24, a folder created 30 hours ago is older than the period
                // and is removed; one created 10 hours ago is kept.
                if ((timeNow - timeFile) > timePeriod)
                {
                    try
                    {
                        Directory.Delete(strDirectory, true);
                        monitor.Result.DirectoriesRemoved++;
                    }
                    catch { }
                }
                // The index advances whether or not the delete succeeded, so a failing folder is
                // not retried.
                i++;
            }
        }
    }
}
