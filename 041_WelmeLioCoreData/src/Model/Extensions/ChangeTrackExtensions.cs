/*
 * Null-tolerant helpers over IChangeTrack: an emptiness test and a cheap check value built from
 * the two timestamps.
 */
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using WelmeLio.Core.Data.Model.ModelDTO;

namespace WelmeLio.Core.Data.Model.Extensions
{
    public static class ChangeTrackExtensions
    {
        public static bool IsNullOrEmpty(this IChangeTrack changeTrack)
        {
            if (changeTrack is null) return true;

            return !(changeTrack.LastModified.HasValue || changeTrack.LastDeleted.HasValue);
        }

        public static long GetCheck(this IChangeTrack changeTrack)
        {
            if (changeTrack is null) return 0;

            long i = 0, d = 0;

            if (changeTrack.LastModified.HasValue)
            {
                i = changeTrack.LastModified.Value.Ticks;
            }

            if (changeTrack.LastDeleted.HasValue)
            {
                d = changeTrack.LastDeleted.Value.Ticks;
            }

            // XORs the tick counts, with a missing time counting as 0; only LastModified set gives
            // its ticks unchanged, and equal times in both give 0, the same as null.
            return i ^ d;
        }
    }
}
