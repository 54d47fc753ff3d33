/*
 * Plain settable carrier for the two change-tracking timestamps, usable wherever an IChangeTrack
 * is expected.
 */
using System;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace WelmeLio.Core.Data.Model.ModelDTO
{
    public class ChangeDTOC
           : IChangeTrack
    {
        public DateTime? LastModified { get; set; }

        public DateTime? LastDeleted { get; set; }
    }
}
