using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelmeLio.Core.Collections.Constant;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record.Interface;

namespace WelmeLio.Core.Collections.List.Record
{
	/// <summary>
	/// A collection that keeps both list above removal accessible by both index and "PrimaryKey" (id) in a collection
	/// Grantee to be O(K), k = number of elements
	/// Note: Does not cover paging or race conditons expect that to be on upper level then sent to ClientItemCollection
	/// </summary>
	/// <typeparam name="TID"></typeparam>
	/// <typeparam name="TItem"></typeparam>
	public class ListItemCollection<TID, TItem> : ISyncableCollectionIndexed<TItem>, IListCollectionSync<TID, TItem>
		where TID : IEquatable<TID>
		where TItem : class, IListItem<TID>
	{
		//Raw Record
		private readonly List<TItem> _lstItems;
		/// <summary>
		/// Maps each item's ID to its position in _lstItems; every list edit below is paired with a
		/// matching index edit so the two never disagree.
		/// </summary>
		private readonly IDIndex<TID, TItem> _riIndex;
		private int _intChangeCount;
		/// <summary>
		/// Set during Load and Update so item property changes raised while items are being swapped
		/// in do not fire Changed events.
		/// </summary>
		private bool _bLoading;

		//Event
		private event CollectionChangeEventIndexedDelegate<TItem> _evntCollectionChanged;

		public ListItemCollection()
		{
			this._lstItems = new List<TItem>();
			this._riIndex = new IDIndex<TID, TItem>(this._lstItems);
		}

		public int Count
		{
			get { return this._lstItems.Count; }
		}

		public TItem this[int intIndex]
		{
			get { return _lstItems[intIndex]; }
		}

		public TItem this[TID id]
		{
			get { return _riIndex[id]; }
		}

		#region Internal

		internal int ChangeCount
		{
			get { return this._intChangeCount; }
		}

		#endregion

		#region IHasIndexedRecord/ IEnumerator members

		public IEnumerator GetEnumerator()
		{
			return _lstItems.GetEnumerator();
		}

		IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
		{
			return _lstItems.GetEnumerator();
		}

		#endregion

		#region Add/Remove

		/// <summary>
		/// Adds the specified value in at the end of the list, note this is not sorted could break things...
		/// </summary>
		/// <param name="item"></param>
		public int Add(TItem item)
		{
			return this._Add(item);
		}

		public void Insert(int intIndex, TItem item)
		{
			//Noteinsert makes order ref weird we need to re-calc some way (Slow)
			this._Insert(intIndex, item);
		}

		public bool Remove(TItem item)
		{
			// Lookup goes through the ID index, so an item counts as present when its ID is
			// indexed, not by reference.
			int nIndex = this._riIndex.GetIndex(item);
			if (nIndex != -1)
			{
				this._RemoveAt(nIndex);
				return true;
			}
			return false;
		}

		public void Remove(IEnumerable<TItem> enumItems)
		{
			foreach (TItem item in enumItems)
			{
				int nIndex = this._riIndex.GetIndex(item);
				if (nIndex != -1)
				{
					this._RemoveAt(nIndex);
				}
			}
		}

		public bool Remove(TID id)
		{
			int nIndex = this._riIndex.GetIndexByID(id);
			if (nIndex != -1)
			{
				this._RemoveAt(nIndex);
				return true;
			}
			return false;
		}

		public void RemoveAt(int intIndex)
		{
			this._RemoveAt(intIndex);
		}

		public int Remove(HashSet<TID> setIDs)
		{
			//Must allow null for if item does not exist
			if (setIDs == null)
			{
				return 0;
			}

			int intCount = 0;
			int i = 0;

			// The index advances only when nothing was removed, because _RemoveAt shifts the next
			// item into slot i; with IDs {2,3} over [1,2,3,4] the loop visits 1, removes 2,
			// removes 3, then visits 4, returning 2.
			while (i < this._lstItems.Count)
			{
				TItem itemChecking = this._lstItems[i];

				if (setIDs.Contains(itemChecking.ID))
				{
					this._RemoveAt(i);
					intCount++;
				}
				else
				{
					i++;
				}
			}
			return intCount;
		}

		/// <summary>
		/// Keeps only items whose ID is in the set and removes the rest; a null set removes nothing
		/// and returns 0 rather than clearing.
		/// </summary>
		public int RemoveNot(HashSet<TID> setIDs)
		{
			//Must allow null for if item does not exist
			if (setIDs == null)
			{
				return 0;
			}

			int intCount = 0;
			int i = 0;

			while (i < this._lstItems.Count)
			{
				TItem itemChecking = this._lstItems[i];

				if (setIDs.Contains(itemChecking.ID))
				{
					i++;
				}
				else
				{
					this._RemoveAt(i);
					intCount++;
				}
			}
			return intCount;
		}

		#endregion

		#region Move

		/// <summary>
		/// Moves an Item to a new index. This is mostly a UI tool for re-ordering to not effect its live sort position
		/// </summary>
		/// <param name="item"></param>
		/// <param name="nNewPos"></param>
		/// <returns></returns>
		public bool MoveTo(TItem item, int nNewPos)
		{
			int nIndex = this._riIndex.GetIndex(item);
			// nNewPos is checked against the count before removal, so the last valid target is
			// Count - 1, which after the remove-and-insert puts the item at the end.
			if (nIndex != -1 && (nNewPos >= 0 && nNewPos < this._lstItems.Count))
			{
				// Moving reports the old index then the target; Moved reports the target then the
				// old index, so listeners get both positions in each event.
				OnCollectionChanged(CollectionChangeAction.Moving, nIndex, nNewPos);
				this._lstItems.RemoveAt(nIndex);
				this._lstItems.Insert(nNewPos, item);
				// The list is already reordered here, so the index must be told of the new
				// position for the items shifted between the two positions as well.
				this._riIndex.Move(item, nNewPos);
				OnCollectionChanged(CollectionChangeAction.Moved, nNewPos, nIndex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Move an item a certain amount of positions from where its at now.
		/// Negative moves up in list, positive moves down.
		/// It will go as far as the item can go, and return true on something getting moved
		/// </summary>
		/// <param name="item"></param>
		/// <param name="nAmount"></param>
		/// <returns></returns>
		public bool MoveItem(TItem item, int nAmount)
		{
			int nIndex = this._riIndex.GetIndex(item);
			if (nIndex != -1)
			{
				// Targets outside the list make the call a no-op returning false; the item is not
				// clamped to the first or last slot.
				int nTarget = nIndex + nAmount;
				if (nTarget >= 0 && nTarget < this._lstItems.Count)
				{
					OnCollectionChanged(CollectionChangeAction.Moving, nIndex, nTarget);
					this._lstItems.RemoveAt(nIndex);
					this._lstItems.Insert(nTarget, item);
					this._riIndex.Move(item, nTarget);
					OnCollectionChanged(CollectionChangeAction.Moved, nTarget, nIndex);
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Load
		/// <summary>
		/// Removes all items from the collection
		/// </summary>
		public bool Clear()
		{
			return this._Clear();
		}

		bool IListCollectionSync<TID, TItem>.Clear()
		{
			return this._Clear();
		}
		/// <summary>
		/// Replaces current collection with the passed items
		/// </summary>
		/// <param name="enumItems"></param>
		public bool Load(IEnumerable<TItem> enumItems)
		{
			int intChanges = 0;

			try
			{
				this._bLoading = true;
				// Raising Reseting also increments the change count, as every OnCollectionChanged
				// call does.
				this.OnCollectionChanged(CollectionChangeAction.Reseting, -1);	//OPTM: Maybe be nice if we looked for diffrences and only clear existing elements we do not want

				foreach (TItem item in this._lstItems)
				{
					item.PropertyChanged -= this.ItemPropertyChanged;
					// Counting old items means loading an empty sequence into a non-empty
					// collection still returns true.
					intChanges++;
				}
				this._lstItems.Clear();
				// Rebuild after Clear empties the ID index; items are then added at consecutive
				// positions, so no later reindex is needed.
				this._riIndex.Rebuild();

				foreach (TItem item in enumItems)
				{
					this._lstItems.Add(item);
					this._riIndex.Add(item, this._lstItems.Count - 1);
					// Hooks are attached while _bLoading is set, so any PropertyChanged raised
					// during the load is ignored by ItemPropertyChanged.
					item.PropertyChanged += this.ItemPropertyChanged;
					intChanges++;
				}

				this.OnCollectionChanged(CollectionChangeAction.Reset, -1);
			}
			finally
			{
				this._bLoading = false;
			}

			// Returns false only when the collection was empty and the sequence was empty.
			if (intChanges > 0)
			{
				this._intChangeCount++;

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Existing items, matched by ID, are passed to actionUpdate as (incoming, current); the
		/// incoming object is not stored. New items are appended at the end.
		/// </summary>
		public bool Update(IEnumerable<TItem> enumItems, Action<TItem, TItem> actionUpdate)
		{
			int intChanges = 0;

			try
			{
				this._bLoading = true;

				foreach (TItem item in enumItems)
				{
					int nIndex = this._riIndex.GetIndex(item);
					if (nIndex != -1)
					{
						// Each matched item counts as a change even if actionUpdate alters
						// nothing.
						actionUpdate(item, this._lstItems[nIndex]);
					}
					else
					{
						//Adds before, so does not hook event, we must hook here
						nIndex = this._lstItems.Count;
						this._lstItems.Add(item);
						this._riIndex.Add(item, nIndex);
						item.PropertyChanged += this.ItemPropertyChanged;
						this.OnCollectionChanged(CollectionChangeAction.Added, nIndex);
					}
					intChanges++;
				}
			}
			finally
			{
				this._bLoading = false;
			}
			if (intChanges > 0)
			{
				this._intChangeCount++;

				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion

		#region IndexFind

		public int IndexOf(TItem item)
		{
			return this._riIndex.GetIndex(item);
		}

		public int IndexOf(TID id)
		{
			return this._riIndex.GetIndexByID(id);
		}

		public int IndexOf(Predicate<TItem> predFind)
		{
			int nCount = this._lstItems.Count;
			for (int i = 0; i < nCount; i++)
			{
				if (predFind(this._lstItems[i]))
				{
					return i;
				}
			}
			return -1;
		}

		#endregion

		#region Find
		/// <summary>
		/// Checks whether the item is in the collection
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(TItem item)
		{
			return this._riIndex.Contains(item);
		}

		public bool Contains(TID id)
		{
			return this._riIndex.ContainsID(id);
		}

		public TItem Find(TID id)
		{
			return this._riIndex[id];
		}

		/// <summary>
		/// Find using a predicate, list may be out of order and is stable by order
		/// </summary>
		/// <param name="predFind"></param>
		/// <returns></returns>
		public TItem Find(Predicate<TItem> predFind)
		{
			return this._lstItems.Find(predFind);
		}

		/// <summary>
		/// List element IDs
		/// </summary>
		/// <returns></returns>
		public IEnumerable<TID> AllIDs()
		{
			// Deferred query over the live list; enumerating it after the collection changes sees
			// the new contents, and changing it mid-enumeration throws.
			return this._lstItems.Select(o => o.ID);
		}
		#endregion

		#region Events

		/// <summary>
		/// Event describing changes to collection
		/// </summary>
		public event CollectionChangeEventIndexedDelegate<TItem> CollectionChanged
		{
			add { this._evntCollectionChanged += value; }
			remove { this._evntCollectionChanged -= value; }
		}

		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
		{
			//Note this acts like rasing ChangeCount++ as well
			this._intChangeCount++;

			CollectionChangeEventIndexedDelegate<TItem> evnt = this._evntCollectionChanged;
			if (evnt != null)
			{
				CollectionChangeEventIndexedEventArgs<TItem> eventargs = new CollectionChangeEventIndexedEventArgs<TItem>(changeAction, intIndex);
				evnt(this, eventargs);
			}
		}

		protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
		{
			//Note this acts like rasing ChangeCount++ as well
			this._intChangeCount++;

			CollectionChangeEventIndexedDelegate<TItem> evnt = this._evntCollectionChanged;
			if (evnt != null)
			{
				CollectionChangeEventIndexedEventArgs<TItem> eventargs = new CollectionChangeEventIndexedEventArgs<TItem>(changeAction, intIndex, intOtherIndex);
				evnt(this, eventargs);
			}
		}
		#endregion

		#region Stuff for subclasses
		/// <summary>
		/// Aligns the order of the collection to match one of its source (Should be a similar collection by same ID and Count and same order) ,
		/// CAN BE SLOW for large collections
		/// </summary>
		/// <param name="idrcSource"></param>
		internal void AlignOrder(IIdenifiableCollection<TID, TItem> idrcSource)
		{
			IDIndexComparer<TID, TItem> comparer = new IDIndexComparer<TID, TItem>(idrcSource);
			// List.Sort is not stable, so items the comparer ranks equal may end in any order.
			this._lstItems.Sort(comparer);
			this._riIndex.Rebuild();	//Note not quite as slow as it sounds, index.Rebuild is O(n) as well
		}

		protected virtual bool OnEntryEdited(TItem item, string strChangedProperty)
		{
			// Base returns false, so property edits raise no Changed event unless a subclass
			// returns true.
			return false;
		}
		#endregion

		#region Hybrids

		//Hybrid (indexed + Ordered")

		protected int _Add(TItem value)
		{
			// Called with an empty property name before the duplicate check so a subclass can
			// reject the item by throwing before anything is modified.
			this.OnEntryEdited(value, string.Empty);

			if (this._riIndex.Contains(value))
			{
				throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TItem");
			}

			// The new item goes at the current end, so its index equals the count before the add;
			// Add on an empty list returns 0.
			int nIndex = this._lstItems.Count;

			//Must Add AFTER any "Error" moments to be safe, all else freaks out
			this._lstItems.Add(value);

			this._riIndex.Add(value, nIndex);

			// Together with the increment inside OnCollectionChanged, one add raises the change
			// count by 2.
			this._intChangeCount++;

			value.PropertyChanged += this.ItemPropertyChanged;

			this.OnCollectionChanged(CollectionChangeAction.Added, nIndex);

			return nIndex;
		}

		protected void _Insert(int intIndex, TItem value)
		{
			this.OnEntryEdited(value, string.Empty);

			if (this._riIndex.Contains(value))
			{
				throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TItem");
			}

			//Must Add AFTER any "Error" moments to be safe, all else freaks out
			this._lstItems.Insert(intIndex, value);
			// Inserting before the end shifts later items; the index is expected to account for
			// that from the list it wraps.
			this._riIndex.Add(value, intIndex);

			this._intChangeCount++;

			value.PropertyChanged += this.ItemPropertyChanged;

			this.OnCollectionChanged(CollectionChangeAction.Added, intIndex);
		}

		protected void _RemoveAt(int intIndex)
		{

			TItem itemRemoving = this._lstItems[intIndex];

			// Unhooked first so no edit raised by Removing listeners reaches this collection for
			// an item about to leave.
			itemRemoving.PropertyChanged -= this.ItemPropertyChanged;

			//Kinda belt and suspenders here. It lets us do something before remove still get proper count
			this.OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

			this._lstItems.RemoveAt(intIndex);
			// Removed by item after the list removal, so the index sees the post-removal list when
			// it adjusts positions.
			this._riIndex.Remove(itemRemoving);

			this._intChangeCount++;

			this.OnCollectionChanged(CollectionChangeAction.Removed, intIndex);
		}

		protected bool _Clear()
		{
			// Clearing an empty collection raises no events and returns false.
			if (this._lstItems.Count > 0)
			{
				this.OnCollectionChanged(CollectionChangeAction.Reseting, -1);
				foreach (TItem item in this._lstItems)
				{
					item.PropertyChanged -= this.ItemPropertyChanged;
				}

				this._lstItems.Clear();
				this._riIndex.Rebuild();

				_intChangeCount++;

				this.OnCollectionChanged(CollectionChangeAction.Reset, -1);
				return true;
			}

			return false;
		}
		#endregion

		#region Record Setup

		private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (this._bLoading)
			{
				return;
			}

			TItem item = (TItem)sender;

			if (this.OnEntryEdited(item, e.PropertyName))
			{
				// Linear reference search rather than the ID index; -1 means the item was removed
				// but still raised an event.
				int nIndex = this._lstItems.IndexOf(item);
				if (nIndex != -1)
				{
					this.OnCollectionChanged(CollectionChangeAction.Changed, nIndex);
				}
			}
		}
		#endregion
	}
}
