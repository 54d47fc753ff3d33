/*
 * Orders items by their position in an ItemOrderIndex. Items missing from the index get -1 and
 * sort before all indexed ones; with a at 0 and b at 2, Compare(b, a) is 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
	public class ItemOrderIndexComparer<T> : IComparer<T>
		where T : IEquatable<T>
	{
		readonly ItemOrderIndex<T> _iiIndex;

		public ItemOrderIndexComparer(ItemOrderIndex<T> iiIndex)
		{
			this._iiIndex = iiIndex;
		}

		public int Compare(T x, T y)
		{
			int iFirst  = this._iiIndex.GetIndex(x);
			int iSecond = this._iiIndex.GetIndex(y);

			return iFirst - iSecond;
		}
	}
}
