using System;

namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    /// <summary>
    /// Timestamps are in UTC and null means the event was never recorded.
    /// </summary>
    public interface IChangeTrack
    {
        /// <summary>
        /// The date and time when the internal state was last modified.
        /// </summary>
        /// <remarks>
        /// This represents the exact UTC time when any change occurred to the internal state.
        /// If null, it indicates that no change has ever been recorded.
        /// </remarks>
        DateTime? LastModified { get; }

        /// <summary>
        /// The date and time when an item was last deleted.
        /// </summary>
        /// <remarks>
        /// This represents the exact UTC time when a delete operation occurred on the object's internal state.
        /// If null, it indicates that no deletion has ever been recorded.
        /// </remarks>
        DateTime? LastDeleted { get; }
    }
}
