using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.List.Indexed;

namespace WelmeLio.Core.WPFGUI.Areas.Background.Extensions
{
    /// <summary>
    /// Extension methods for collections of progress trackers.
    /// </summary>
    public static class TaskListExtensions
    {
        /// <summary>
        /// Removes successful trackers which are over a given age.
        /// </summary>
        /// <param name="trackerCollection">TaskK progress indicator collection to remove from.</param>
        /// <param name="intOldAge">The amount of time, in seconds that we can stop tracking after completion.</param>
        /// <returns>True if tasks were removed.</returns>
        public static bool PurgeOldTasks(this SyncableIndexed<ITracker> trackerCollection, int intOldAge)
        {
            var bRemoved = false;

            // Loop through the tracker and remove the trackers which have passed their expiration.
            for (var i = 0; i < trackerCollection.Count; i++)
            {
                var trkItem = trackerCollection[i];

                // Only completed trackers are removed; running or queued ones are kept whatever
                // their age.
                if (trkItem.IsCompleted())
                {
                    // If the operation is successful, or we've reached our TTL, remove the tracker.
                    if (trkItem.IsSucessful() ||
                        trkItem.Age > intOldAge)
                    {
                        trackerCollection.RemoveAt(i);
                        bRemoved = true;
                        // Steps back so the item that shifted into slot i is not skipped.
                        i--;
                    }
                }
            }

            return bRemoved;
        }
    }
}
