/*
 * Maps item IDs to their positions in a list that the caller owns and edits itself. The caller
 * reports each edit through Add, Remove, Move, MarkChange or RemoveBlock; these calls never touch
 * the list. Every query first calls _CheckRebuild, so answers reflect the list as it is at query
 * time. Rebuilding only overwrites entries, so an ID leaves the map only through Remove,
 * RemoveBlock, Rebuild or UpdateSource with clearing.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.IDCollection
{
	/// <summary>
	/// Lazily maintained ID-to-position map over an external list; edits only lower a rebuild
	/// point, and lookups refresh every position from there to the end.
	/// </summary>
	[Serializable]
	public class IDIndex<TID, TItem>
		: IIdenifiableCollection<TID, TItem>
		where TItem : IIdenifiable<TID>
	{
		/// <summary>
		/// Not serialized: after deserialization the list is null until UpdateSource supplies one,
		/// while the map and rebuild point are restored.
		/// </summary>
		[NonSerialized]
		List<TItem> _lstSource;

		/// <summary>
		/// ID to position in _lstSource. It may hold stale positions from _intRebuildIndex onward
		/// until the next query.
		/// </summary>
		readonly Dictionary<TID, int> _dictIndex = new Dictionary<TID, int>();

		/// <summary>
		/// Lowest position that may be stale; Int32.MaxValue means the map is current.
		/// </summary>
		int _intRebuildIndex;

		/// <summary>
		/// The rebuild point starts at 0 (the field default), so the first query maps the whole
		/// list.
		/// </summary>
		public IDIndex(List<TItem> lstSource)
		{
			this._lstSource = lstSource;
		}

		/// <summary>
		/// Only marks everything stale. The scan happens on the next query.
		/// </summary>
		public void Rebuild()
		{
			this._dictIndex.Clear();
			this._intRebuildIndex = 0;
		}

		//--------------------------------------------------------------------
		public int Count
		{
			// Counts map entries, not list items.
			get{ this._CheckRebuild(); return this._dictIndex.Count; }
		}

		//--------------------------------------------------------------------
		public TItem this[TID tID]
		{
			get
			{
				this._CheckRebuild();

				if (this._dictIndex.TryGetValue(tID, out int intFoundIndex))
				{ return this._lstSource[intFoundIndex]; }

				// An unknown ID gives the default item, null for reference types.
				return default(TItem);
			}
		}

		//--------------------------------------------------------------------
		public void Add(TItem tAdd, int intIndex)
		{
			// A null item is ignored and nothing is marked.
			if (tAdd == null)
			{ return; }

			// The given position is taken as is. Lowering the rebuild point makes the next query
			// rewrite it and every later item, which covers items shifted by an insert. Example:
			// inserting at 2 in a list of 5 rewrites positions 2 through 5.
			this._dictIndex[tAdd.ID] = intIndex;

			this._UpdateRebuildPoint(intIndex);
		}

		//--------------------------------------------------------------------
		public void Remove(TItem tRemove)
		{
			// Rebuilding first makes the found position current before it is used as the new
			// rebuild point.
			this._CheckRebuild();

			if (this._dictIndex.TryGetValue(tRemove.ID, out int intFoundIndex))
			{
				this._dictIndex.Remove(tRemove.ID);

				this._UpdateRebuildPoint(intFoundIndex);
			}
		}

		//--------------------------------------------------------------------
		public void Move(TItem tMove, int intNewIndex)
		{
			this._CheckRebuild();

			if (this._dictIndex.TryGetValue(tMove.ID, out int intOldIndex))
			{
				// Every item between the old and new positions shifts. Example: moving from 8 to 2
				// rescans from 2 onward. An ID not in the map marks nothing.
				this._UpdateRebuildPoint(Math.Min(intOldIndex, intNewIndex));
			}
		}

		//--------------------------------------------------------------------
		public int GetIndex(TItem tIndex)
		{
			return this.GetIndexByID(tIndex.ID);
		}

		//--------------------------------------------------------------------
		public int GetIndexByID(TID tID)
		{
			this._CheckRebuild();

			if (this._dictIndex.TryGetValue(tID, out int intFoundIndex))
			{ return intFoundIndex; }

			// -1 means the ID is not mapped.
			return -1;
		}

		//--------------------------------------------------------------------
		public bool Contains(TItem tIndex)
		{
			return this.ContainsID(tIndex.ID);
		}

		//--------------------------------------------------------------------
		public bool ContainsID(TID tID)
		{
			this._CheckRebuild();

			return this._dictIndex.ContainsKey(tID);
		}

		//--------------------------------------------------------------------
		public IEnumerable<TID> GetAllIDs()
		{
			this._CheckRebuild();

			// A copy, so later edits to the map do not disturb a caller enumerating the result.
			return new List<TID>(this._dictIndex.Keys);
		}

		//--------------------------------------------------------------------
		public void UpdateSource(List<TItem> lstSource, bool bClear)
		{
			this._lstSource = lstSource;

			// Passing false keeps the map, which only fits when positions in the new list are
			// unchanged.
			if (bClear)
			{
				// The next query maps the new list from position 0.
				this._dictIndex.Clear();
				this._intRebuildIndex = 0;
			}
		}

		//--------------------------------------------------------------------
		public void MarkChange(int intIndex)
		{
			// For an edit the index cannot see, such as a replaced item. Everything from this
			// position on is rescanned.
			this._UpdateRebuildPoint(intIndex);
		}

		//--------------------------------------------------------------------
		public List<int> RemoveBlock(IEnumerable<TID> enumRemove)
		{
			List<int> lstIndex = new List<int>();

			this._CheckRebuild();

			foreach(TID tID in enumRemove)
			{
				if (this._dictIndex.TryGetValue(tID, out int intFoundIndex))
				{
					this._dictIndex.Remove(tID);

					this._UpdateRebuildPoint(intFoundIndex);

					// Each found position is recorded once. IDs not in the map are skipped.
					// Example: positions found 3, 7, 5 are returned as 7, 5, 3.
					lstIndex.Add(intFoundIndex);
				}
			}

			// Sorted descending, so removing them from the list in this order leaves the
			// remaining positions valid.
			lstIndex.Sort(delegate(int left, int right){ return right-left; });

			return lstIndex;
		}

		//--------------------------------------------------------------------
		void _UpdateRebuildPoint(int intIndex)
		{
			// Keeps the lowest stale position, so several edits trigger one scan from the earliest
			// of them.
			this._intRebuildIndex = Math.Min(this._intRebuildIndex, intIndex);
		}

		//--------------------------------------------------------------------
		void _CheckRebuild()
		{
			if (this._intRebuildIndex < Int32.MaxValue)
			{
				for(int i = this._intRebuildIndex; i < this._lstSource.Count; i++)
				{
					// The list's current positions overwrite the map from the rebuild point to the
					// end.
					this._dictIndex[this._lstSource[i].ID] = i;
				}

				// Int32.MaxValue marks the map as current until the next edit lowers it.
				this._intRebuildIndex = Int32.MaxValue;
			}
		}
	}

	/// <summary>
	/// The same index for items keyed by 32-bit IDs.
	/// </summary>
	[Serializable]
	public class IDIndex32<T> : IDIndex<uint, T>
		where T : IIdenifiable<uint>
	{
		public IDIndex32(List<T> lstSource) : base(lstSource)
		{ }
	}

	/// <summary>
	/// The same index for items keyed by 64-bit IDs.
	/// </summary>
	[Serializable]
	public class IDIndex64<T> : IDIndex<ulong, T>
		where T : IIdenifiable<ulong>
	{
		public IDIndex64(List<T> lstSource) : base(lstSource)
		{ }
	}
}
