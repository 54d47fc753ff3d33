using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

using WelmeLio.Core.Extensions;
using WelmeLio.Core.Collections.Constant;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Common;
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync
{
	/// <summary>
	/// Child list of one leaf, kept sorted by name under the owner's string comparison so binary
	/// search works. Names are unique within one list.
	/// </summary>
	public class BoundTreeLeafCollectionSync<TID, TModel> : NotificationObject, INotifyCollectionChanged, IReadOnlyList<BoundTreeLeafSync<TID, TModel>> where
		TModel : ITreeItem<TID>
	{
		private readonly BoundTreeLeafSync<TID, TModel> _tlOwner;
		private readonly StringComparison _stringComparison;
		private readonly List<BoundTreeLeafSync<TID, TModel>> _lstItems = new List<BoundTreeLeafSync<TID, TModel>>();
		private Boolean _bRenaming;

		internal BoundTreeLeafCollectionSync(BoundTreeLeafSync<TID, TModel> flOwner)
		{
			_tlOwner = flOwner;
			if (_tlOwner.IsRoot)
			{
				// The root takes its comparison from itself, and every other list copies its
				// parent list's. This keeps one comparison across the whole tree.
				_stringComparison = _tlOwner._GetRootItem().NameComparison;
			}
			else
			{
				_stringComparison = flOwner.Parent.Children.NameComparison;
			}
		}

		internal BoundTreeLeafSync<TID, TModel> Owner => _tlOwner;
		public Int32 Count => _lstItems.Count;
		public BoundTreeLeafSync<TID, TModel> this[Int32 intIndex] => _lstItems[intIndex];
		internal StringComparison NameComparison => _stringComparison;

		public BoundTreeLeafSync<TID, TModel> AddNextName(String strName)
		{
			// Uses the name as given if it is free, otherwise appends " 2", " 3" and so on until
			// unused. For example, with "New" and "New 2" present, "New 3" is added.
			return Add(_FindNextName(strName, true));
		}

		/// <summary>
		/// Add an item by path/name
		/// </summary>
		/// <param name="strName">The remaining name of the folder to add</param>
		/// <returns>The created folder.</returns>
		public BoundTreeLeafSync<TID, TModel> Add(String strName)
		{
			Int32 intIndex;
			BoundTreeLeafSync<TID, TModel> fLeafAdded;

			// A negative result is the complement of the insert point, which keeps the list
			// sorted. For example, -3 means insert at index 2.
			intIndex = _FindLocation(strName);
			if (intIndex < 0)
			{
				BoundTreeRootSync<TID, TModel> rootItem = _tlOwner._GetRootItem();
				TModel newItem = rootItem.CreateItem(_tlOwner, strName);

				// The depth excludes the root, so children of the root get depth 0.
				newItem.Depth = _tlOwner.GetDepth(false);
				fLeafAdded = new BoundTreeLeafSync<TID, TModel>(this, newItem) { Name = strName };
				_lstItems.Insert(~intIndex, fLeafAdded);

				// Registered in the root's map before the notifications, so handlers can already
				// look the leaf up.
				rootItem._ItemMapAdd(fLeafAdded);
				OnCollectionChanged(NotifyCollectionChangedAction.Add, fLeafAdded, ~intIndex);
				rootItem._FireChangeEvent(CollectionChangeAction.Added, fLeafAdded, ~intIndex);
			}
			else
			{
				// An existing name returns the existing leaf, with no creation and no events.
				fLeafAdded = _lstItems[intIndex];
			}
			return fLeafAdded;
		}

		/// <summary>
		/// Remove an item from this folder by name. The children of the item are removed along with it.
		/// </summary>
		/// <param name="strName">Name of the item to remove.</param>
		public void Remove(String strName)
		{
			Int32 intIndex = IndexOf(strName);
			if (intIndex != -1)
			{
				BoundTreeRootSync<TID, TModel> rootItem = _tlOwner._GetRootItem();
				BoundTreeLeafSync<TID, TModel> fLeafRemove = _lstItems[intIndex];

				// Send the before change item remove notification
				if (rootItem._StartRemove())
				{
					rootItem._FireChangeEvent(CollectionChangeAction.Removing, fLeafRemove, intIndex);
				}

				// Descendants are cleared first so their map entries and model hooks are dropped
				// before this leaf unlinks.
				fLeafRemove.Children.Clear();
				rootItem._ItemMapRemove(fLeafRemove);
				// Unlinking clears the leaf's owner, so after this its Parent is null and
				// _GetRootItem no longer reaches the root.
				fLeafRemove._Unlink();
				_lstItems.RemoveAt(intIndex);

				// Send the after change item remove notification
				if (rootItem._EndRemove())
				{
					OnCollectionChanged(NotifyCollectionChangedAction.Remove, fLeafRemove, intIndex);
					rootItem._FireChangeEvent(CollectionChangeAction.Removed, fLeafRemove, intIndex);
				}
			}
		}

		public void Clear()
		{
			if (_lstItems.Count == 0)
			{
				return;
			}

			BoundTreeRootSync<TID, TModel> rootItem = _tlOwner._GetRootItem();

			// The result is ignored here; only the outer end call decides whether a single Reset
			// and Clear event are sent.
			rootItem._StartRemove();
			foreach (BoundTreeLeafSync<TID, TModel> fLeaf in _lstItems)
			{
				fLeaf.Children.Clear();
				rootItem._ItemMapRemove(fLeaf);
				fLeaf._Unlink();
			}
			_lstItems.Clear();

			if (rootItem._EndRemove())
			{
				OnCollectionChanged(NotifyCollectionChangedAction.Reset);
				rootItem._FireChangeEvent(CollectionChangeAction.Reset, _tlOwner);
			}
		}

		/// <summary>
		/// Find an item with a given name in this folder. Only the direct children of this item are searched, no recursion is performed.
		/// </summary>
		/// <param name="strName">Name of the item to find</param>
		/// <returns>The item, or null if not found.</returns>
		public BoundTreeLeafSync<TID, TModel> Find(String strName)
		{
			Int32 intIndex = _FindLocation(strName);

			if (intIndex >= 0)
			{
				return _lstItems[intIndex];
			}
			return null;
		}

		/// <summary>
		/// Checks for existence of an item with the given name in this folder. Only the direct children of this item are searched.
		/// </summary>
		/// <param name="strName">Name of the item you are checking for</param>
		/// <returns>true if exists, false otherwise.</returns>
		public Boolean Contains(String strName)
		{
			return IndexOf(strName) != -1;
		}

		public Int32 IndexOf(String strName)
		{
			Int32 intIndex = _FindLocation(strName);
			if (intIndex >= 0)
			{
				return intIndex;
			}
			return -1;
		}

		public IEnumerator<BoundTreeLeafSync<TID, TModel>> GetEnumerator()
		{
			IEnumerator enumSource = _lstItems.GetEnumerator();
			while (enumSource.MoveNext())
			{
				yield return (BoundTreeLeafSync<TID, TModel>)enumSource.Current;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _lstItems.GetEnumerator();
		}

		private event NotifyCollectionChangedEventHandler _collectionChanged;
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { _collectionChanged += value; }
			remove { _collectionChanged -= value; }
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
		{
			if (_collectionChanged != null)
			{
				NotifyCollectionChangedEventArgs ee = new NotifyCollectionChangedEventArgs(changeAction);
				_collectionChanged(this, ee);
			}
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, BoundTreeLeafSync<TID, TModel> value, Int32 intIndex)
		{
			if (_collectionChanged != null)
			{
				NotifyCollectionChangedEventArgs ee = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex);
				_collectionChanged(this, ee);
			}
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, BoundTreeLeafSync<TID, TModel> value, Int32 intIndex, Int32 oldIndex)
		{
			if (_collectionChanged != null)
			{
				NotifyCollectionChangedEventArgs ee = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, oldIndex);
				_collectionChanged(this, ee);
			}
		}

		internal void _ReindexItem(BoundTreeLeafSync<TID, TModel> treeLeaf, TID oldIdentity)
		{
			BoundTreeRootSync<TID, TModel> rootItem = _tlOwner._GetRootItem();

			rootItem._ItemMapRemove(oldIdentity);
			rootItem._ItemMapAdd(treeLeaf);
		}

		/// <summary>
		/// Moves a leaf whose model was renamed to its new sorted place; _bRenaming blocks re-entry.
		/// </summary>
		internal void _RenameItem(BoundTreeLeafSync<TID, TModel> treeLeaf, TModel tItem)
		{
			if (_bRenaming)
				return;
			BoundTreeRootSync<TID, TModel> rootItem = _tlOwner._GetRootItem();
			try
			{
				_bRenaming = true;
				Int32 intLoc = _FindLocation(tItem.Name);
				Int32 intOldLoc = _FindLocation(treeLeaf.Name);

				if (intLoc >= 0)
				{
					if (intLoc == intOldLoc)
					{
						treeLeaf.Name = tItem.Name;
						return;
					}
					throw new ArgumentOutOfRangeException("The name '" + tItem.Name + "' already exists in this folder.");
				}

				_lstItems.RemoveAt(intOldLoc);
				treeLeaf.Name = tItem.Name;
				intLoc = ~intLoc;
				if (intLoc > intOldLoc)
					intLoc--;
				_lstItems.Insert(intLoc, treeLeaf);
				OnCollectionChanged(NotifyCollectionChangedAction.Move, treeLeaf, intLoc, intOldLoc);
				rootItem._FireChangeEvent(CollectionChangeAction.Moved, treeLeaf, intOldLoc, intLoc);
			}
			finally
			{
				_bRenaming = false;
			}
		}

		internal void _LeafOpening()
		{
			_tlOwner._GetRootItem()._FireLeafOpening(_tlOwner, this);
		}

		/// <summary>
		/// Find the location of the given name among the direct children of this folder.
		/// </summary>
		/// <param name="strName">Name to find</param>
		/// <returns>Index of the item, or the bitwise complement of the index where it would be inserted</returns>
		private Int32 _FindLocation(String strName)
		{
			// The comparer receives the search key first and the list element second.
			return _lstItems.BinarySearch(strName, (String name, BoundTreeLeafSync<TID, TModel> item) =>
			{
				return String.Compare(name, item.Name, _stringComparison);
			});
		}

		/// <summary>
		/// When the original is not tried, numbering starts at " 1" and the bare name is never
		/// returned.
		/// </summary>
		private String _FindNextName(String strName, Boolean bTryOrigional)
		{
			String strResult;
			Int32 i;

			if (bTryOrigional)
			{
				i = 2;
				strResult = strName;
			}
			else
			{
				i = 1;
				strResult = $"{strName} {i++}";
			}

			while (Contains(strResult))
			{
				strResult = $"{strName} {i++}";
			}

			return strResult;
		}
	}
}
