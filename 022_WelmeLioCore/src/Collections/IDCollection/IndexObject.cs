/*
 * Maps items of an external list to their positions and keeps that map up to date lazily. Add,
 * Remove and Move only lower a rebuild point, which is the smallest index that may have shifted.
 * Every query first rescans the list from that point to its end, reading items through the
 * supplied function, before it answers. A rebuild point of Int32.MaxValue means the map is
 * current, and 0 means a full rescan.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
	[Serializable]
	public class IndexObject<T>
	{
		[NonSerialized]
		IList _lstSource;

		readonly Dictionary<T, int> _dictIndex;

		readonly Func<IList, int, T> _funcGetItem;

		/// <summary>
		/// This starts at 0, so the first query indexes the whole list.
		/// </summary>
		int _intRebuildIndex;

		public IndexObject(IList lstSource, Func<IList, int, T> funcGetItem, IEqualityComparer<T> comparer)
		{
			this._lstSource     = lstSource;
			this._funcGetItem   = funcGetItem;
			this._dictIndex = new Dictionary<T, int>(comparer);
		}

		public void UpdateSource(List<T> lstSource)
		{ this.UpdateSource(lstSource, true); }

		public void UpdateSource(List<T> lstSource, bool bClear)
		{
			this._lstSource = lstSource;

			if (bClear)
			{
				this._dictIndex.Clear();
				this._intRebuildIndex = 0;
			}
		}

		public void Rebuild()
		{
			this._dictIndex.Clear();
			this._intRebuildIndex = 0;
		}
		
		//--------------------------------------------------------------------
		public int Count
		{
			get{ this._CheckRebuild(); return this._dictIndex.Count; }
		}

		//--------------------------------------------------------------------
		public void Add(T tAdd, int intIndex)
		{
			if (tAdd == null)
			{ return; }

			// Example: with a, b and c indexed and x inserted at 1, Add(x, 1) lowers the point to
			// 1, and the next query rescans and stores x → 1, b → 2, c → 3.
			this._dictIndex[tAdd] = intIndex;

			this._UpdateRebuildPoint(intIndex);
		}

		//--------------------------------------------------------------------
		public void Remove(T tRemove)
		{
			this._CheckRebuild();

			// The rescan runs first so that the found position is current. The rescan only
			// overwrites entries, so an item leaving the list needs Remove to drop its entry.
			if (this._dictIndex.TryGetValue(tRemove, out int intFoundIndex))
			{
				this._dictIndex.Remove(tRemove);

				this._UpdateRebuildPoint(intFoundIndex);
			}
		}
		
		//--------------------------------------------------------------------
		public void Move(T tMove, int intNewIndex)
		{
			this._CheckRebuild();

			if(this._dictIndex.TryGetValue(tMove, out int intOldIndex))
			{
				this._UpdateRebuildPoint(Math.Min(intOldIndex, intNewIndex));
			}
		}

		//--------------------------------------------------------------------
		public List<int> RemoveBlock(IEnumerable<T> enumRemove)
		{
			List<int> lstIndex = new List<int>();

			this._CheckRebuild();

			foreach(T tRemove in enumRemove)
			{
				if (this._dictIndex.TryGetValue(tRemove, out int intFoundIndex))
				{
					this._dictIndex.Remove(tRemove);

					this._UpdateRebuildPoint(intFoundIndex);

					lstIndex.Add(intFoundIndex);
				}
			}

			// Descending order, such as 4, 2, 1, lets the caller remove by index from the end
			// without shifting the positions still to be removed.
			lstIndex.Sort(delegate(int left, int right){ return right-left; });

			return lstIndex;
		}

		//--------------------------------------------------------------------
		public int GetIndex(T tIndex)
		{
			this._CheckRebuild();

			if (this._dictIndex.TryGetValue(tIndex, out int intFoundIndex))
			{ return intFoundIndex; }

			return -1;
		}
		
		//--------------------------------------------------------------------
		public bool Contains(T tIndex)
		{
			this._CheckRebuild();

			return this._dictIndex.ContainsKey(tIndex);
		}

		//--------------------------------------------------------------------
		void _UpdateRebuildPoint(int intIndex)
		{
			this._intRebuildIndex = Math.Min(this._intRebuildIndex, intIndex);
		}

		//--------------------------------------------------------------------
		void _CheckRebuild()
		{
			if (this._intRebuildIndex < Int32.MaxValue)
			{
				for(int i = this._intRebuildIndex; i < this._lstSource.Count; i++)
				{
					T tAdd = this._funcGetItem(this._lstSource, i);

					if (tAdd == null)
					{ continue; }

					this._dictIndex[tAdd] = i;
				}

				this._intRebuildIndex = Int32.MaxValue;
			}
		}
	}
}
