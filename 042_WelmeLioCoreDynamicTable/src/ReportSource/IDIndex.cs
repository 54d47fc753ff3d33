/*
 * Maps each item's ID to its position in a list, so items can be found or ordered by where they
 * sit. IDIndexStatic fills its map once, when it is built; IDIndex fills it lazily by remembering
 * the lowest changed position and rescanning from there on the next read. IDIndexComparer orders
 * items by the positions either map reports.
 */
using System.Collections.Generic;

using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.ReportSource
{
	public class IDIndexComparer<T> : IComparer<T>
		where T : IIdenifiable
	{
		private IIdenifiableCollection<T> _iiIndex;
		public IDIndexComparer(IIdenifiableCollection<T> iiIndex)
		{
			this._iiIndex = iiIndex;
		}

		/// <summary>
		/// Positions come from GetIndex, so an item missing from the collection counts as -1 and
		/// sorts before every indexed item.
		/// </summary>
		public int Compare(T x, T y)
		{
			int intX = this._iiIndex.GetIndex(x);
			int intY = this._iiIndex.GetIndex(y);
			return intX - intY;
		}
	}

	[System.Serializable]
	public class IDIndexStatic<T> : IIdenifiableCollection<T>
		where T : IIdenifiable
	{
		private readonly Dictionary<uint, int> _dictIndex = new Dictionary<uint, int>();

		/// <summary>
		/// When two items share an ID, the later position wins: IDs [5, 5] map 5 to 1.
		/// </summary>
		public IDIndexStatic(List<T> lstSource)
		{
			T tSource;
			for (int intCur = 0; intCur < lstSource.Count; ++intCur)
			{
				tSource = lstSource[intCur];

				this._dictIndex[tSource.ID] = intCur;
			}
		}

		public int Count
		{
			get { return this._dictIndex.Count; }
		}

		public int GetIndex(T tIndex)
		{
			int intReturn;
			if (this._dictIndex.TryGetValue(tIndex.ID, out intReturn))
			{
				return intReturn;
			}
			return -1;
		}

		public bool Contains(T tIndex)
		{
			return this._dictIndex.ContainsKey(tIndex.ID);
		}
	}

	[System.Serializable]
	internal class IDIndex<T> : IIdenifiableCollection<T>
		where T : IIdenifiable
	{
		[System.NonSerialized]
		private List<T> _lstSource;

		private Dictionary<uint, int> _dictIndex = new Dictionary<uint, int>();

		/// <summary>
		/// int.MaxValue means no rescan is pending; a smaller value is the first list position
		/// whose mapping must be rebuilt. The constructor leaves it at int.MaxValue, so the map
		/// stays empty until Rebuild, UpdateSource or Add lowers it.
		/// </summary>
		private int _intRebuildIndex = int.MaxValue;

		public IDIndex(List<T> lstSource)
		{
			this._lstSource = lstSource;
		}

		public void UpdateSource(List<T> lstSource)
		{
			this.UpdateSource(lstSource, true);
		}
		internal void UpdateSource(List<T> lstSource, bool bClear)
		{
			this._lstSource = lstSource;
			// With bClear false, the old map and any pending rescan point are kept for the new
			// list.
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

		public int Count
		{
			get
			{
				this._CheckRebuild();
				return this._dictIndex.Count;
			}
		}

		public T this[uint index]
		{
			get
			{
				_CheckRebuild();

				int intValue;
				if (this._dictIndex.TryGetValue(index, out intValue))
				{
					return this._lstSource[intValue];
				}
				return default(T);
			}
		}

		/// <summary>
		/// Lowering the rescan point makes the next read refresh every entry from intIndex to the
		/// end of the list, including items whose positions shifted.
		/// </summary>
		public void Add(T tAdd, int intIndex)
		{
			this._dictIndex.Add(tAdd.ID, intIndex);
			this._UpdateRebuildPoint(intIndex);
		}

		public void Remove(T tRemove)
		{
			this._CheckRebuild();
			int intCur;
			if (this._dictIndex.TryGetValue(tRemove.ID, out intCur))
			{
				this._dictIndex.Remove(tRemove.ID);
				this._UpdateRebuildPoint(intCur);
			}
		}

		public List<int> RemoveBlock(IEnumerable<T> enumRemove)
		{
			List<int> lstRemove = new List<int>();

			this._CheckRebuild();
			int intCur;
			foreach (T tIt in enumRemove)
			{
				if (this._dictIndex.TryGetValue(tIt.ID, out intCur))
				{
					this._dictIndex.Remove(tIt.ID);
					this._UpdateRebuildPoint(intCur);
					lstRemove.Add(intCur);
				}
			}

			// Sorting in descending order, e.g. removing positions 2, 7, 4 returns [7, 4, 2], lets
			// the caller delete from the list back to front without shifting positions still to be
			// deleted.
			lstRemove.Sort(delegate(int left, int right)
				{
					return right - left;
				});

			return lstRemove;
		}

		public int GetIndex(T tIndex)
		{
			this._CheckRebuild();
			int intReturn;
			if (this._dictIndex.TryGetValue(tIndex.ID, out intReturn))
			{
				return intReturn;
			}
			return -1;
		}

		public bool Contains(T tIndex)
		{
			this._CheckRebuild();
			return this._dictIndex.ContainsKey(tIndex.ID);
		}

		#region Utility Functions
		private void _UpdateRebuildPoint(int intIndex)
		{
			this._intRebuildIndex = System.Math.Min(this._intRebuildIndex, intIndex);
		}
		/// <summary>
		/// Overwrites the ID mapping for each list element from the rescan point to the end, then
		/// marks the map current.
		/// </summary>
		private void _CheckRebuild()
		{
			if (this._intRebuildIndex < int.MaxValue)
			{
				T tSource;
				for (int intCur = this._intRebuildIndex; intCur < this._lstSource.Count; ++intCur)
				{
					tSource = this._lstSource[intCur];

					this._dictIndex[tSource.ID] = intCur;
				}

				this._intRebuildIndex = int.MaxValue;
			}
		}
		#endregion
	}
}
