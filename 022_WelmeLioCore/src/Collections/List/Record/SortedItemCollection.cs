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
using WelmeLio.Core.Common;

namespace WelmeLio.Core.Collections.List.Record
{
	/// <summary>
	/// A collection that keeps both list above removal accessible by both index and "PrimaryKey" (id) in a collection
	/// Grantee to be O(K), k = number of elements
	/// Also keeps track of "int order", retreives in order of order, based on this and == to insert puts in order
	///		Instert uses binary search to keep O(logk)
	/// Note: Does not cover paging or race conditons expect that to be on upper level then sent to ClientItemCollection
	/// Note: Currently does not cover "re-ordering" need to modify ref
	/// </summary>
	/// <typeparam name="TID"></typeparam>
	/// <typeparam name="TItem"></typeparam>
	public class SortedItemCollection<TID, TItem> : NotificationObject, IObservableCollectionIndexed<TItem>, IListCollectionSync<TID, TItem>
		where TID : IEquatable<TID>
		where TItem : class, IListItem<TID>
	{
		//Raw Record
		private readonly List<TItem> _lstItems;
		/// <summary>
		/// Maps IDs to positions in _lstItems; every insert, remove and move must update it to keep
		/// lookups by ID in step with the sorted list.
		/// </summary>
		private readonly IDIndex<TID, TItem> _riIndex;
		private int _intChangeCount;
		private readonly IComparer<TItem> _comparerSort;

		//Event
		private event CollectionChangeEventIndexedDelegate<TItem> _evntCollectionChanged;
		private bool _bLoading;

		public SortedItemCollection()
			: this(null)
		{
		}

		public SortedItemCollection(IComparer<TItem> comparerSort)
		{
			this._lstItems = new List<TItem>();
			this._riIndex = new IDIndex<TID, TItem>(this._lstItems);
			// Without a comparer, Comparer<TItem>.Default is used, which throws on compare unless
			// TItem implements IComparable.
			this._comparerSort = comparerSort ?? Comparer<TItem>.Default;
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
			// Settable from within the assembly, unlike the list variant.
			set { this._intChangeCount = value; }
		}

		public bool Loading
		{
			get { return this._bLoading; }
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
		/// Adds the specified value at its sorted position in the list
		/// </summary>
		/// <param name="item"></param>
		public int Add(TItem item)
		{
			return this._Add(item);
		}

		public bool Remove(TItem item)
		{
			int nIndex = this._riIndex.GetIndex(item);
			if (nIndex != -1)
			{
				this._RemoveAt(nIndex);
				return true;
			}
			return false;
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

		#region Load
		/// <summary>
		/// Removes all items from the collection
		/// </summary>
		public bool Clear()
		{
			return this._Clear();
		}

		/// <summary>
		/// Replaces current collection with the passed items
		/// Note this casues the list to resort stuff, may be better to do a batch sort versus add/remove sort ?
		/// </summary>
		/// <param name="enumItems"></param>
		public bool Load(IEnumerable<TItem> enumItems)
		{
			int intChanges = 0;
			try
			{
				this._bLoading = true;
				this.OnCollectionChanged(CollectionChangeAction.Reseting, -1);	//OPTM: Maybe be nice if we looked for diffrences and only clear existing elements we do not want

				foreach (TItem item in this._lstItems)
				{
					item.PropertyChanged -= this.ItemPropertyChanged;
					// Emptying a filled collection is a change too.
					intChanges++;
				}
				this._lstItems.Clear();
				this._riIndex.Rebuild();

				foreach (TItem item in enumItems)
				{
					// Duplicates here are items that sort equal, not equal IDs; they are placed
					// after existing equals.
					bool bDuplicate;	//We ingore don't care bc we override
					// Each item is binary-searched into place, so loading n items costs about n
					// log n comparisons plus list shifting.
					int nAddIndex = this._FindAddLocation(item, out bDuplicate);
					this._lstItems.Insert(nAddIndex, item);
					this._riIndex.Add(item, nAddIndex);
					item.PropertyChanged += this.ItemPropertyChanged;
					intChanges++;
				}

				this.OnCollectionChanged(CollectionChangeAction.Reset, -1);
			}
			finally
			{
				this._bLoading = false;
			}

			if (intChanges > 0)
			{
				this._intChangeCount++;

				// Count is raised once at the end rather than per item.
				this.RaisePropertyChanged("Count");

				return true;
			}
			else
			{
				return false;
			}
		}

		public bool Update(IEnumerable<TItem> enumItems, Action<TItem, TItem> actionUpdate)
		{
			int intChanges = 0;

			try
			{
				this._bLoading = true;

				bool bDuplicate;
				foreach (TItem item in enumItems)
				{
					int nIndex = this._riIndex.GetIndex(item);
					if (nIndex != -1)
					{
						// actionUpdate is expected not to change sort keys; a changed key reaching
						// ItemPropertyChanged would still trigger a resort because that handler
						// ignores _bLoading.
						actionUpdate(item, this._lstItems[nIndex]);
					}
					else
					{
						int nAddIndex = this._FindAddLocation(item, out bDuplicate);
						this._lstItems.Insert(nAddIndex, item);
						this._riIndex.Add(item, nAddIndex);
						item.PropertyChanged += this.ItemPropertyChanged;
						this.OnCollectionChanged(CollectionChangeAction.Added, nAddIndex);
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

				this.RaisePropertyChanged("Count");

				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion

		#region Find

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
		protected virtual bool OnEntryEdited(TItem item, string strChangedProperty)
		{
			// Returning true makes every property change on an item raise a Changed event unless a
			// subclass overrides.
			return true;
		}
		#endregion

		#region Hybrids

		//Hybrid (indexed + Ordered")

		protected int _Add(TItem value)
		{
			// Validation runs first so a subclass can throw before the list or index is touched.
			this.OnEntryEdited(value, string.Empty);

			if (this._riIndex.Contains(value))
			{
				throw new ArgumentException("An Item with id '" + value.ID + "' already exists on the collection", "TItem");
			}

			bool bDuplicate;
			// Equal-sorting items go after existing equals, so insertion order is kept among them.
			int nIndex = this._FindAddLocation( value, out bDuplicate );

			//Must Add AFTER any "Error" moments to be safe, all else freaks out
			this._lstItems.Insert(nIndex, value);
			this._riIndex.Add(value, nIndex);

			this._intChangeCount++;

			value.PropertyChanged += this.ItemPropertyChanged;

			this.OnCollectionChanged(CollectionChangeAction.Added, nIndex);

			this.RaisePropertyChanged("Count");

			return nIndex;
		}

		protected void _RemoveAt(int intIndex)
		{

			TItem itemRemoving = this._lstItems[intIndex];

			itemRemoving.PropertyChanged -= this.ItemPropertyChanged;

			//Kinda belt and suspenders here. It lets us do something before remove still get proper count
			this.OnCollectionChanged(CollectionChangeAction.Removing, intIndex);

			this._lstItems.RemoveAt(intIndex);
			this._riIndex.Remove(itemRemoving);

			this._intChangeCount++;

			this.OnCollectionChanged(CollectionChangeAction.Removed, intIndex);

			this.RaisePropertyChanged("Count");
		}

		protected bool _Clear()
		{
			if (this._lstItems.Count > 0)
			{
				this.OnCollectionChanged(CollectionChangeAction.Reseting, -1);
				foreach (TItem item in this._lstItems)
				{
					item.PropertyChanged -= this.ItemPropertyChanged;
				}

				this._lstItems.Clear();
				this._riIndex.Rebuild();

				this._intChangeCount++;

				this.OnCollectionChanged(CollectionChangeAction.Reset, -1);

				this.RaisePropertyChanged("Count");
				return true;
			}
			return false;
		}
		#endregion

		#region Record Setup

		private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			TItem item = (TItem)sender;

			int nIndex = -1;

			int nInsert;

			bool bMoved = false;

			// A single item is always in order, so it is reported as changed in place.
			if (this._lstItems.Count > 0)
			{
				nIndex = this._riIndex.GetIndex(item);
				// The item is out of place only if its previous neighbour now sorts after it or
				// its next neighbour before it; other positions are assumed to still be sorted.
				if (nIndex > 0 && this._comparerSort.Compare(this._lstItems[nIndex - 1], item) > 0)
				{
					bMoved = true;
				}

				if (!bMoved)
				{
					if (nIndex < this._lstItems.Count - 1 && this._comparerSort.Compare(this._lstItems[nIndex + 1], item) < 0)
					{
						bMoved = true;
					}
				}
			}

			if (bMoved)
			{
				//It moved in the list so need to re-sort
				this.OnCollectionChanged(CollectionChangeAction.Moving, nIndex);
				// Removed before searching because the binary search requires the rest of the list
				// to be sorted without the stale item.
				this._lstItems.RemoveAt(nIndex);

				bool bDuplicate;    //We don't care here
				nInsert = this._FindAddLocation(item, out bDuplicate);
				this._lstItems.Insert(nInsert, item);
				this._riIndex.Move(item, nInsert);
				// Moved reports the new index then the old index, in that order.
				this.OnCollectionChanged(CollectionChangeAction.Moved, nInsert, nIndex);
				this._intChangeCount++;
			}
			else
			{
				nInsert = nIndex;
			}

			// The Changed event uses the post-move index so listeners look up the item where it
			// now sits.
			if (this.OnEntryEdited(item, e.PropertyName) && nInsert != -1)
			{
				this.OnCollectionChanged(CollectionChangeAction.Changed, nInsert);
			}
		}

		private int _FindAddLocation( TItem tItem, out bool dDuplicate )
		{
			int nIndex = this._lstItems.BinarySearch(tItem, this._comparerSort);

			if (nIndex < 0)
			{
				dDuplicate = false;
				// BinarySearch returns the complement of the insertion point when no equal element
				// exists; for -3 this gives index 2.
				nIndex = ~nIndex;
			}
			else
			{
				dDuplicate = true;
				// BinarySearch may hit any of several equal elements, so it steps past all equals;
				// with [a,b,b,c] and a hit at 1 the result is 3.
				do
				{
					nIndex++;
				} while (nIndex < this._lstItems.Count && this._comparerSort.Compare(this._lstItems[nIndex], tItem) == 0);
			}
			return nIndex;
		}
		#endregion
	}
}
