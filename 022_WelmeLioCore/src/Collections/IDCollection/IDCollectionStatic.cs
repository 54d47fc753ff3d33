/*
 * Records, for each item in a list, the position it had when the index was built, keyed by the
 * item's ID. The three classes work the same way and differ only in key storage: a Dictionary for
 * any equatable ID, and IDDictionary32 and IDDictionary64 for uint and ulong IDs. The list itself
 * is not kept, so later insertions, removals or reorders are not reflected. Lookups by item or by
 * ID return -1 when the ID is absent.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.IDCollection
{
	#region TID, T
	[Serializable]
	public class IDIndexStatic<TID, T>
		: IIdenifiableCollection<TID, T>
		where TID : IEquatable<TID>
		where T: IIdenifiable<TID>
	{
		readonly Dictionary<TID, int> _dictIndex = new Dictionary<TID, int>();

		//--------------------------------------------------------------------
		public IDIndexStatic(List<T> lstSource)
		{
			int i = 0;

			foreach(T t in lstSource)
			{
				// A repeated ID keeps the position of its last occurrence, so Count is the number
				// of distinct IDs and can be lower than the list length. Example: IDs 7, 9, 7 give
				// 7 → 2 and 9 → 1, with Count 2.
				this._dictIndex[t.ID] = i;
				i++;
			}
		}
		
		//--------------------------------------------------------------------
		public int Count
		{
			get{ return this._dictIndex.Count; }
		}
		
		//--------------------------------------------------------------------
		public int GetIndex(T tIndex)
		{
			// Only the item's ID is looked up, so a different item that shares the ID returns the
			// recorded position.
			if (this._dictIndex.TryGetValue(tIndex.ID, out int i))
			{ return i; }

			return -1;
		}
		
		//--------------------------------------------------------------------
		public int GetIndexByID(TID tID)
		{
			if (this._dictIndex.TryGetValue(tID, out int i))
			{ return i; }

			return -1;
		}

		//--------------------------------------------------------------------
		public bool Contains(T tIndex)
		{
			return this._dictIndex.ContainsKey(tIndex.ID);
		}
	}
	#endregion

	#region ID32
	[Serializable]
	public class IDIndexStatic32<T>
		: IIdenifiableCollection<uint, T>
		where T: IIdenifiable<uint>
	{
		readonly IDDictionary32<int> _dictIndex = new IDDictionary32<int>();

		//--------------------------------------------------------------------
		public IDIndexStatic32(List<T> lstSource)
		{
			int i = 0;

			foreach(T t in lstSource)
			{
				// Repeated IDs follow the same last-occurrence rule as in the generic version.
				this._dictIndex[t.ID] = i;
				i++;
			}
		}
		
		//--------------------------------------------------------------------
		public int Count
		{
			get{ return this._dictIndex.Count; }
		}
		
		//--------------------------------------------------------------------
		public int GetIndex(T tIndex)
		{
			if (this._dictIndex.TryGet(tIndex.ID, out int i))
			{ return i; }

			return -1;
		}
		
		//--------------------------------------------------------------------
		public int GetIndexByID(uint tID)
		{
			if (this._dictIndex.TryGet(tID, out int i))
			{ return i; }

			return -1;
		}

		//--------------------------------------------------------------------
		public bool Contains(T tIndex)
		{
			return this._dictIndex.Contains(tIndex.ID);
		}
	}
	#endregion

	#region ID64
	[Serializable]
	public class IDIndexStatic64<T>
		: IIdenifiableCollection<ulong, T>
		where T: IIdenifiable<ulong>
	{
		readonly IDDictionary64<int> _dictIndex = new IDDictionary64<int>();

		//--------------------------------------------------------------------
		public IDIndexStatic64(List<T> lstSource)
		{
			int i = 0;

			foreach(T t in lstSource)
			{
				this._dictIndex[t.ID] = i;
				i++;
			}
		}
		
		//--------------------------------------------------------------------
		public int Count
		{
			get{ return this._dictIndex.Count; }
		}
		
		//--------------------------------------------------------------------
		public int GetIndex(T tIndex)
		{
			if (this._dictIndex.TryGet(tIndex.ID, out int i))
			{ return i; }

			return -1;
		}
		
		//--------------------------------------------------------------------
		public int GetIndexByID(ulong tID)
		{
			if (this._dictIndex.TryGet(tID, out int i))
			{ return i; }

			return -1;
		}

		//--------------------------------------------------------------------
		public bool Contains(T tIndex)
		{
			return this._dictIndex.Contains(tIndex.ID);
		}
	}
	#endregion
}
