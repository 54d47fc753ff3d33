/*
 * A read-only pair of nullable timestamps; implementers may return null for either.
 */
using System;

namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    public interface IChangeTrack
    {
        DateTime? LastModified { get; }
        DateTime? LastDeleted { get; }
    }
}
