/*
 * Settable timestamps: creation is non-nullable, and modification may be null.
 */
using System;

namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    public interface ITrackItem
    {
        DateTime DateCreated { get; set; }
        DateTime? DateModified { get; set; }
    }
}
