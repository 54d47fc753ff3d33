/*
 * Extends ITrackItem with a settable, nullable deletion timestamp beside the creation and
 * modification ones.
 */
using System;

namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    public interface ITrackDeleteItem : ITrackItem
	{
		DateTime? DateDeleted { get; set; }
	}
}
