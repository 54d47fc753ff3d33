/*
 * Helpers over any IChangeTrack, including a null reference, since both extension methods test for
 * null first.
 */
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace WelmeLio.Core.Data.Model.Extensions
{
    public static class ChangeTrackExtensions
    {
        public static bool IsNullOrEmpty(this IChangeTrack changeTrack)
        {
            return (changeTrack == null) || (!changeTrack.LastModified.HasValue && !changeTrack.LastDeleted.HasValue);
        }
        /// <summary>
        /// Returns the XOR of the two times' ticks, each taken as 0 when absent. Example: ticks 5
        /// and 3 give 6; an empty or null record gives 0.
        /// </summary>
        public static long GetCheck(this IChangeTrack changeTrack)
        {
            if (changeTrack == null)
            {
                return 0;
            }

            long intMCheck = 0;
            long intDCheck = 0;

            if (changeTrack.LastModified.HasValue)
            {
                intMCheck = changeTrack.LastModified.Value.Ticks;
            }
            if (changeTrack.LastDeleted.HasValue)
            {
                intDCheck = changeTrack.LastDeleted.Value.Ticks;
            }

            return intMCheck ^ intDCheck;
        }
    }
}
