/*
 * Holds the groups of clean handles shown in the UI and applies group-wide operations to each.
 * These are a status refresh that moves newly finished groups to the end, purges that drop groups
 * left empty, and cancellation. FindNewPosition lets new groups be placed above those no longer
 * processing.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.MVVM.ViewModel;
using System;

namespace DataStream.WPFGUI.Model
{
    public class FileCleanHandleGroup : BoundCollection<FileCleanHandleCollection>
    {
        internal FileCleanHandleGroup()
        {
        }

        public bool HaveHandles => Count > 0;

        /// <summary>
        /// Find the position to insert new item so non-processing items show at the bottom
        /// </summary>
        public int FindNewPosition()
        {
            // Returns the index of the first group that is not processing, or Count when all are.
            // For example, [processing, processing, idle] gives 2 and an empty list gives 0.
            int insertAt = 0, insertPosition = -1;

            for (; insertAt < base.Count; insertAt++)
            {
                if (base[insertAt].IsProcessing == false)
                {
                    insertPosition = insertAt;
                    break;
                }
            }

            if (insertPosition == -1)
                insertPosition = base.Count;

            return Math.Max(0, insertPosition);
        }

        #region Status

        // Refresh the status. Move completed to last
        public void CheckStatus(StatusReport statusReport)
        {
            // items shrinks on each move, so every group is refreshed once per call and moved
            // groups are not revisited. A group moves only when its status has just changed to
            // Complete.
            int ix = 0, items = base.Count;
            while (ix < items)
            {
                var item = base[ix];
                // Each group's CheckStatus also adds its counts into statusReport, giving the
                // caller totals across all groups.
                if (item.CheckStatus(statusReport) && item.Status == ActionState.Status.Complete)
                {
                    RemoveAt(ix);
                    Insert(base.Count, item);

                    items -= 1;
                }
                else
                {
                    ix++;
                }
            }
        }

        #endregion

        #region Methods

        public void PurgeComplete()
        {
            int ix = 0;
            while (ix < base.Count)
            {
                // Groups left empty by the purge are removed; the index advances only when the
                // current group stays.
                if (base[ix].PurgeComplete())
                    RemoveAt(ix);
                else
                    ix++;
            }
        }

        /// <summary>
        /// A group not in this list is ignored, and a listed one is removed only if the purge left
        /// it empty.
        /// </summary>
        public void PurgeComplete(FileCleanHandleCollection fileCleanHandleCollection)
        {
            int ix = IndexOf(fileCleanHandleCollection);
            if (ix != -1)
            {
                if (fileCleanHandleCollection.PurgeComplete())
                    RemoveAt(ix);
            }
        }

        public void PurgeErrored()
        {
            int ix = 0;
            while (ix < base.Count)
            {
                if (base[ix].PurgeErrored())
                    RemoveAt(ix);
                else
                    ix++;
            }
        }

        public void PurgeErrored(FileCleanHandleCollection fileCleanHandleCollection)
        {
            int ix = IndexOf(fileCleanHandleCollection);
            if (ix != -1)
            {
                if (fileCleanHandleCollection.PurgeErrored())
                    RemoveAt(ix);
            }
        }
        #endregion

        #region Override

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction changeAction, FileCleanHandleCollection value, int intIndex)
        {
            switch (changeAction)
            {
                // Adding or removing a group can flip HaveHandles, so bindings to it are told to
                // refresh.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    RaisePropertyChanged(nameof(HaveHandles));
                    break;
            }

            base.OnCollectionChanged(changeAction, value, intIndex);
        }
        #endregion


        public void CancelProcess(JobExecuteManager jobExecuteManager)
        {
            // Cancels handles in every group; whether anything was cancelled is not passed back.
            for (int ix = 0; ix < base.Count; ix++)
            {
                var item = base[ix];

                item.CancelProcess(jobExecuteManager);
            }
        }
    }
}
