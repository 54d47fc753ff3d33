/*
 * Presents a filtered view over an indexed observable source as an ICollectionView, copying the
 * included items into a local list that every read path brings up to date through Refresh_Check
 * before answering. When no filter or sort descriptions are active, source change events are
 * applied to the list one at a time, because source and view indexes match; otherwise items are
 * found by search. Source resets, filter changes and sort description edits rebuild the whole list
 * and raise Reset. DeferRefresh postpones rebuilds with a counter that marks the view stale until
 * the last deferral ends, and a current position is kept in step with inserts and removals and
 * clamped into range on each move.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;

namespace WelmeLio.Core.MVVM.ViewModel
{
	/// <summary>
	/// Derived view models hook the protected virtual On* methods, which run around each item add,
	/// item removal and list rebuild.
	/// </summary>
	public class MMVCollection<TModelView> :
		NotificationObject,
		IEnumerable,
		INotifyCollectionChanged,
		ICollectionView
	{
		/// <summary>
		/// Holds the items that pass the filter, in view order; indexers, enumeration and all
		/// position work read this list, not the source.
		/// </summary>
		private readonly List<TModelView> _lisTModelView;
		/// <summary>
		/// Number of open DeferRefresh scopes; while above zero, changes only mark the view stale,
		/// and a read that needs a rebuild throws.
		/// </summary>
		private int _intDeferringRefresh;
		private IObservableCollectionIndexed<TModelView> _observableSource;
		private SortDescriptionCollection _sortDescriptionCollection;
		private System.Globalization.CultureInfo _cultureInfo;
		private Predicate<object> _predFilter;

		private event NotifyCollectionChangedEventHandler _evntCollectionChanged;
		private event CurrentChangingEventHandler _evntCurrentChanging;
		private event EventHandler _evntCurrentChanged;

		/// <summary>
		/// True when the list may not match the source; it starts true so that the first read
		/// builds the list.
		/// </summary>
		private bool _bRefreshView = true;
		/// <summary>
		/// -1 means there is no current item.
		/// </summary>
		private int _currentPosition = -1;
		/// <summary>
		/// True when neither a filter nor sort descriptions were active at the last rebuild, which
		/// lets source indexes be used unchanged as list indexes.
		/// </summary>
		private bool _bDirectUpdate = true;

        public MMVCollection(IObservableCollectionIndexed<TModelView> observableSource)
		{
			_lisTModelView =
				new List<TModelView>();
			this.ObservableSource =
				observableSource;
		}

        public IObservableCollectionIndexed<TModelView> ObservableSource
		{
			get
			{ return _observableSource; }
			set
			{
				// Switching sources moves the change subscription and empties the list; the
				// rebuild and its Reset event wait until the next read calls Refresh_Check.
				if (!object.Equals(_observableSource, value))
				{
					if (_observableSource != null)
					{ _observableSource.CollectionChanged -= ObservableSource_CollectionChanged; }

					_observableSource = value;
					if (_observableSource != null)
					{ _observableSource.CollectionChanged += ObservableSource_CollectionChanged; }

					_lisTModelView.Clear();
					_bRefreshView = true;
				}
			}
		}

		public int Count
		{
			get
			{
				this.Refresh_Check(true);

				return _lisTModelView.Count;
			}
		}

		public TModelView this[int intIndex]
		{
			get
			{
				this.Refresh_Check(true);

				return _lisTModelView[intIndex];
			}
		}

		public IEnumerable SourceCollection
		{ get { return _observableSource; } }

		/// <summary>
		/// Gives derived types the view's own filtered list without triggering a rebuild.
		/// </summary>
		protected IEnumerable<TModelView> ItemCollection
		{ get { return _lisTModelView; } }

		public object CurrentItem
		{
			get
			{
				this.Refresh_Check(true);
				// Any position outside the list, such as -1 before a current item is chosen,
				// reports null.
				return (this.Position_IsValid() ? _lisTModelView[_currentPosition] : null);
			}
		}
		public int CurrentPosition
		{
			get
			{
				this.Refresh_Check(true);

				return _currentPosition;
			}
		}

		public System.Globalization.CultureInfo Culture
		{
			get { return _cultureInfo; }
			set
			{
				if (value == null)
				{ throw new ArgumentNullException("value"); }

				this.SetAndNotify(ref _cultureInfo, value, nameof(Culture));
			}
		}

		public Predicate<object> Filter
		{
			get { return _predFilter; }
			set
			{
				if (!this.CanFilter)
				{ throw new NotSupportedException(); }

				_predFilter = value;
				// A new predicate rebuilds the list at once and raises Reset; a null predicate
				// includes every item.
				this.Refresh_Content(true);
			}
		}

		/// <summary>
		/// Grouping is not supported: CanGroup is false and both grouping members return null.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups
		{ get { return null; } }

		public System.Collections.ObjectModel.ObservableCollection<GroupDescription> GroupDescriptions { get { return null; } }

		public SortDescriptionCollection SortDescriptions
		{
			get
			{
				// Created and subscribed on first access, so from then on any edit to the
				// descriptions rebuilds the view.
				if (_sortDescriptionCollection == null)
				{ this.Sort_SetDescriptions(new SortDescriptionCollection()); }

				return _sortDescriptionCollection;
			}
		}

		public IEnumerator GetEnumerator()
		{
			this.Refresh_Check(true);
			return _lisTModelView.GetEnumerator();
		}

		public bool CanFilter
		{ get { return true; } }

		public bool CanGroup
		{ get { return false; } }

		public bool CanSort
		{ get { return true; } }

		public bool IsCurrentAfterLast
		{
			get
			{
				this.Refresh_Check(true);
				// With 3 items, any position of 3 or more counts as after the last item.
				return (_currentPosition > _lisTModelView.Count - 1);
			}
		}


		public bool IsCurrentBeforeFirst
		{
			get
			{
				this.Refresh_Check(true);
				return _currentPosition < 0;
			}
		}

		public bool IsEmpty
		{
			get
			{
				this.Refresh_Check(true);
				return (_lisTModelView.Count == 0);
			}
		}

		public object GetItemAt(int index)
		{
			this.Refresh_Check(true);
			return _lisTModelView[index];
		}

		public bool Contains(object item)
		{
			this.Refresh_Check(true);
			return _lisTModelView.Contains((TModelView)item);
		}

		public bool MoveCurrentTo(object item)
		{
			this.Refresh_Check(true);
			return this.Position_Set(_lisTModelView.IndexOf((TModelView)item), true);
		}

		public bool MoveCurrentToFirst()
		{
			this.Refresh_Check(true);
			return this.Position_Set(0, true);
		}
		public bool MoveCurrentToPrevious()
		{
			this.Refresh_Check(true);
			return this.Position_Set(_currentPosition - 1, true);
		}

		public bool MoveCurrentToNext()
		{
			this.Refresh_Check(true);
			return this.Position_Set(_currentPosition + 1, true);
		}

		public bool MoveCurrentToLast()
		{
			this.Refresh_Check(true);
			return this.Position_Set(_lisTModelView.Count - 1, true);
		}

		public bool MoveCurrentToPosition(int position)
		{ return this.Position_Set(position, true); }

		public IDisposable DeferRefresh()
		{ return new DeferHelper(this); }

		public void Refresh()
		{ this.Refresh_Content(true); }

        public event NotifyCollectionChangedEventHandler CollectionChanged 
		{ 
			add
			{ _evntCollectionChanged += value; }
			remove
			{ _evntCollectionChanged -= value; }
		}

		private void OnCollectionChanged_Reset()
		{
			if (_evntCollectionChanged != null)
			{ _evntCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)); }
		}

		private void OnCollectionChanged_Added(TModelView item, int index)
		{
			if (_evntCollectionChanged != null)
			{
				_evntCollectionChanged(
					this, 
					new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Add,
						item,
						index));
			}
		}

		private void OnCollectionChanged_Removed(TModelView item, int index)
		{
			if (_evntCollectionChanged != null)
			{
				_evntCollectionChanged(
					this,
					new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Remove,
						item,
						index));
			}
		}

		private void OnCollectionChanged_Moved(TModelView item, int oldIndex, int newIndex)
		{
			if (_evntCollectionChanged != null)
			{
				// NotifyCollectionChangedEventArgs takes the new index before the old one for a
				// Move.
				_evntCollectionChanged(
					this,
					new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Move,
						item,
						newIndex,
						oldIndex));
			}
		}

		public event CurrentChangingEventHandler CurrentChanging
		{
			add
			{ _evntCurrentChanging += value; }
			remove
			{ _evntCurrentChanging -= value; }
		}

		public event EventHandler CurrentChanged
		{
			add
			{ _evntCurrentChanged += value; }
			remove
			{ _evntCurrentChanged -= value; }
		}

		/// <summary>
		/// OnListRefreshed runs after a rebuild that found source items, OnItemAdded for each item
		/// taken into the list, OnItemRemoving and OnItemRemoved around an incremental removal, and
		/// OnListClearing before a rebuild empties a non-empty list.
		/// </summary>
		protected virtual void OnListRefreshed()
		{ }

		protected virtual void OnItemAdded(TModelView tModelView)
		{ }

		protected virtual void OnItemRemoving(TModelView tModelView)
		{ }

		protected virtual void OnItemRemoved(TModelView tModelView)
		{ }

		protected virtual void OnListClearing()
		{ }




		private void ObservableSource_CollectionChanged(IObservableCollectionIndexed<TModelView> sender, CollectionChangeEventIndexedEventArgs<TModelView> args)
		{
			// While refresh is deferred, incremental updates are skipped and the whole list is
			// rebuilt once the deferral ends.
			if (_intDeferringRefresh > 0)
			{
				_bRefreshView = true;
				return;
			}

			switch (args.ChangeAction)
			{
				case CollectionChangeAction.Added:
				{
					// A pending rebuild reads the source with the new item already in it, so it
					// raises Reset and the item is not inserted again.
					if (_bRefreshView)
					{
						this.Refresh_Check(true);
						break;
					}

					//AddItem
					TModelView tModelView =
						sender[args.Index];

					// Items the filter rejects stay out of the list and raise no event. With
					// direct update the source index is the view index; otherwise
					// Sort_InsertLocation gives the list's current end.
					if (this.Filter_IncludeItem(tModelView))
					{
						//Find insert location
						int intInsertIndex =
							(_bDirectUpdate ?
								args.Index :
								this.Sort_InsertLocation(tModelView));

						//Insert
						_lisTModelView.Insert(intInsertIndex, tModelView);

						this.OnItemAdded(tModelView);
						this.OnCollectionChanged_Added(tModelView, intInsertIndex);

						// Keeps the same item current: with the current position at 2 and an
						// insert at 1, the position becomes 3.
						this.Position_SyncAdd(intInsertIndex);

						RaisePropertyChanged(nameof(Count));
					}
					break;
				}
				
				case CollectionChangeAction.Moved:
				{
					if (this.Sort_IsSorted())
					{ break; } //	Just wait for the refresh

					//	Since we are keeping a reference to the item being moved we can just move

					int intOldLocation =
						-1;
					int intNewLocation =
						-1;

					// A pending rebuild reads the source already moved, so the move is not
					// applied again.
					if (_bRefreshView)
					{
						this.Refresh_Check(true);
						break;
					}
					if (this.Filter_IsFiltered())
					{
						TModelView tModelViewPeek =
							sender[args.Index];

						if (this.Filter_IncludeItem(tModelViewPeek))
						{ }
					}
					else
					{
						// Without a filter the view mirrors the source, so the source's old and
						// new indexes apply to the list directly.
						intOldLocation = args.OtherIndex;
						intNewLocation = args.Index;
					}

					if (intOldLocation > -1)
					{
						TModelView tModelView =
							_lisTModelView[intOldLocation];

						// Removing and then inserting gives the index the source reports: moving
						// index 1 to 3 in a,b,c,d leaves a,c,d and then a,c,d,b.
						_lisTModelView.RemoveAt(intOldLocation);
						_lisTModelView.Insert(intNewLocation, tModelView);

						this.OnCollectionChanged_Moved(tModelView, intOldLocation, intNewLocation);
					}
					break;
				}

				case CollectionChangeAction.Removing:
				{
					// A pending rebuild reads the source with the item still in it, so it raises
					// Reset and the removal below follows it.
					this.Refresh_Check(true);

					//Remove
					int intRemovedLocation =
						(_bDirectUpdate ?
							args.Index :
							this.Sort_FindItem(sender[args.Index]));

					// Outside direct update the item is found by search; an item the filter left
					// out gives -1 and the view is left untouched.
					if (intRemovedLocation > -1)
					{
						TModelView tModelView =
							_lisTModelView[intRemovedLocation];

						// Derived types see the item while it is still in the list.
						this.OnItemRemoving(tModelView);

						_lisTModelView.RemoveAt(intRemovedLocation);

						this.OnCollectionChanged_Removed(tModelView, intRemovedLocation);
						this.Position_SyncRemove(intRemovedLocation);

						this.OnItemRemoved(tModelView);

						RaisePropertyChanged(nameof(Count));
					}
					break;
				}

				case CollectionChangeAction.Reset:
				{
					// Rebuilds at once, or only marks the view stale while refresh is deferred.
					this.Refresh_Content(true);
					break;
				}
			}
		}

		private TModelView CreateDefault(TModelView tSrc)
		{ return (TModelView)(object)tSrc; }

		/// <summary>
		/// Rebuilds only when the view is stale. Validity of the current position is checked
		/// against the old list; if it was valid, it is clamped into the new list without firing
		/// CurrentChanging or CurrentChanged, so position 4 over a rebuilt list of 3 items becomes
		/// 2.
		/// </summary>
		private void Refresh_Check(bool bFireResetEvent)
		{
			if (_bRefreshView)
			{
				// Reading a stale view inside a DeferRefresh scope is refused rather than answered
				// from the old list.
				if (_intDeferringRefresh > 0)
				{ throw new InvalidOperationException("Refresh is pending but has been defered."); }

				bool bCurrentPositionValid =
					this.Position_IsValid();

				this.Refresh_Content(bFireResetEvent);

				if (bCurrentPositionValid)
				{ this.Position_Set(_currentPosition, false); }
			}
		}

		/// <summary>
		/// Clears the stale flag before rebuilding and recomputes _bDirectUpdate from the filter
		/// and sort descriptions active now; items are then taken in source enumeration order, each
		/// passing through the filter.
		/// </summary>
		private void Refresh_Content(bool bFireResetEvent)
		{
			if (_intDeferringRefresh > 0)
			{
				_bRefreshView = true;
				return;
			}
			_bRefreshView = false;

			_bDirectUpdate =
				!this.Filter_IsFiltered() &&
				!this.Sort_IsSorted();

			// OnListClearing runs only when there is something to clear.
			if (_lisTModelView.Count > 0)
			{
				this.OnListClearing();

				_lisTModelView.Clear();
			}

			if (_observableSource != null &&
				_observableSource.Count > 0)
			{
				int intInsertIndex;

				foreach (TModelView tModelView in _observableSource)
				{
					if (this.Filter_IncludeItem(tModelView))
					{
						if (_bDirectUpdate)
						{ _lisTModelView.Add(tModelView); }
						else
						{
							//Find insert location
							intInsertIndex =
								this.Sort_InsertLocation(tModelView);

							//Insert
							_lisTModelView.Insert(intInsertIndex, tModelView);
						}
						
						this.OnItemAdded(tModelView);
					}
				}

				this.OnListRefreshed();
			}
			
			// Every caller in this class passes true, so bound views see a Reset after each
			// rebuild.
			if (bFireResetEvent)
			{ this.OnCollectionChanged_Reset(); }

			this.RaisePropertyChanged(nameof(Count));
		}

		private void Refresh_DeferedInc()
		{
			_intDeferringRefresh++;
		}

		/// <summary>
		/// Clamped at zero so that an extra decrement cannot leave the counter negative; reaching
		/// zero rebuilds only if a change arrived while deferred.
		/// </summary>
		private void Refresh_DeferedDec()
		{
			_intDeferringRefresh--;

			if (_intDeferringRefresh <= 0)
			{
				_intDeferringRefresh = 0;
				this.Refresh_Check(true);
			}
		}

		private bool Position_IsValid()
		{ return (_currentPosition >= 0 && _currentPosition < _lisTModelView.Count); }

		/// <summary>
		/// Clamps into 0..Count-1: with 3 items, -1 becomes 0 and 5 becomes 2. Position_Set rules
		/// out the empty list before calling this.
		/// </summary>
		private int Position_Clean(int intPosition)
		{
			intPosition =
				Math.Max(intPosition, 0);
			intPosition =
				Math.Min(intPosition, _lisTModelView.Count - 1);

			return intPosition;
		}

		/// <summary>
		/// Returns true only when the position changed. An empty list, or a target that clamps to
		/// the current position, returns false. With bFireEvents, a CurrentChanging handler can
		/// cancel before anything changes; the CurrentItem and CurrentPosition notices are raised
		/// in either mode.
		/// </summary>
		private bool Position_Set(int position, bool bFireEvents)
		{
			if (this.IsEmpty)
			{ return false; }

			position =
				this.Position_Clean(position);
			if (position == _currentPosition)
			{ return false; }

			if (bFireEvents)
			{
				CurrentChangingEventHandler cceh =
					_evntCurrentChanging;
				if (cceh != null)
				{
					// true makes the change cancelable by handlers.
					CurrentChangingEventArgs ccea =
						new CurrentChangingEventArgs(true);

					cceh(this, ccea);

					if (ccea.Cancel)
					{ return false; }
				}
			}

			_currentPosition = position;
			this.RaisePropertyChanged(nameof(CurrentItem));
			this.RaisePropertyChanged(nameof(CurrentPosition));

			if (bFireEvents)
			{
				EventHandler eh =
					this._evntCurrentChanged;
				if (eh != null)
				{ eh(this, EventArgs.Empty); }
			}

			return true;
		}

		private void Position_SyncAdd(int intIndex)
		{
			if (intIndex <= _currentPosition)
			{ _currentPosition++; }
		}

		/// <summary>
		/// An item removed before the current one shifts it down by one. Removing the current item
		/// sends -1 through Position_Set, which clamps to the first item: current 2 becomes 0,
		/// current 0 stays 0 and now names the following item, and an emptied list leaves the
		/// position unchanged.
		/// </summary>
		private void Position_SyncRemove(int intIndex)
		{
			if (intIndex < _currentPosition)
			{ _currentPosition--; }
			else
			{
				if (intIndex == _currentPosition)
				{ this.Position_Set(-1, false); }
			}
		}


		private bool Filter_IsFiltered()
		{ return _predFilter != null; }

		private bool Filter_IncludeItem(TModelView tModelView)
		{
			return
				(_predFilter == null ||
					_predFilter(tModelView));
		}



		private int Sort_FindItem(TModelView tModelView)
		{
			return _lisTModelView.IndexOf(tModelView);
		}

		/// <summary>
		/// Returns the end of the list, so each placed item follows those already in it.
		/// </summary>
		private int Sort_InsertLocation(TModelView tModelView)
		{
			return _lisTModelView.Count;
		}

		/// <summary>
		/// Sorting counts as active only with at least one description; an empty or never-created
		/// collection leaves direct update possible.
		/// </summary>
		private bool Sort_IsSorted()
		{
			if (_sortDescriptionCollection == null)
			{ return false; }

			if (_sortDescriptionCollection.Count == 0)
			{ return false; }

			return true;
		}

		/// <summary>
		/// Moves the change subscription to the new collection so that only the current
		/// descriptions drive refreshes.
		/// </summary>
		private void Sort_SetDescriptions(SortDescriptionCollection descriptions)
		{
			if (_sortDescriptionCollection != null)
			{
				((INotifyCollectionChanged)_sortDescriptionCollection).CollectionChanged -=
					SortDescriptions_CollectionChanged;
			}

			_sortDescriptionCollection = descriptions;
			if (_sortDescriptionCollection != null)
			{
				((INotifyCollectionChanged)_sortDescriptionCollection).CollectionChanged +=
					SortDescriptions_CollectionChanged;
			}
		}

		private void SortDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			//Currently we do not have enough information to handle updating sort, so we do a full refresh
			this.Refresh_Content(true);
		}

		/// <summary>
		/// Ties one deferral to a scope: the constructor opens it and the first Dispose closes it.
		/// </summary>
		private class DeferHelper : IDisposable
		{
			private MMVCollection<TModelView> _modelViewCollection;

			public DeferHelper(MMVCollection<TModelView> modelViewCollection)
			{
				_modelViewCollection =
					modelViewCollection;
				_modelViewCollection.Refresh_DeferedInc();
			}

			public void Dispose()
			{
				if (_modelViewCollection != null)
				{
					_modelViewCollection.Refresh_DeferedDec();
					// Clearing the reference makes later Dispose calls do nothing, so one scope
					// never decrements twice.
					_modelViewCollection = null;
				}

				GC.SuppressFinalize(this);
			}
		}
	}
}
