using System;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.IDCollection
{
	/// <summary>
	/// Orders items by their position in another ID-indexed collection; an item missing from it
	/// gets -1 and sorts before all known ones.
	/// </summary>
	public class IDIndexComparer<TID, T> : IComparer<T>
		where T : IIdenifiable<TID>
	{
		readonly IIdenifiableCollection<TID, T> _idrcIndex;

		public IDIndexComparer(IIdenifiableCollection<TID, T> idrcIndex)
		{
			this._idrcIndex = idrcIndex;
		}

		public int Compare(T x, T y)
		{
			int iFirst  = this._idrcIndex.GetIndexByID(x.ID);
			int iSecond = this._idrcIndex.GetIndexByID(y.ID);

			return iFirst - iSecond;
		}
	}

	/// <summary>
	/// The same ordering for items keyed by 32-bit IDs.
	/// </summary>
	public class IDIndexComparer32<T> : IDIndexComparer<uint, T>
		where T : IIdenifiable<uint>
	{
		public IDIndexComparer32(IIdenifiableCollection<uint, T> idrcIndex) : base(idrcIndex)
		{ }
	}

	/// <summary>
	/// The same ordering for items keyed by 64-bit IDs.
	/// </summary>
	public class IDIndexComparer64<T> : IDIndexComparer<ulong, T>
		where T : IIdenifiable<ulong>
	{
		public IDIndexComparer64(IIdenifiableCollection<ulong, T> idrcIndex) : base(idrcIndex)
		{ }
	}
}
