/*
 * Plain settable IChangeTrack with no logic, so both times can be assigned directly.
 */
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;

namespace WelmeLio.Core.Data.Model.ModelDTO.Composite
{
    public class ChangeDTOC : IChangeTrack
    {
        public DateTime? LastModified { get; set; }
        public DateTime? LastDeleted { get; set; }
    }
}
