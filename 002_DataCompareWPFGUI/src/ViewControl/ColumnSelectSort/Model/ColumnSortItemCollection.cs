using System;
using System.Collections.Specialized;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectSort.Model
{
	/// <summary>Model Stores information about one or more <see cref="ColumnSortItem"/> columns.</summary>
	public class ColumnSortItemCollection : BoundItemCollectionSelect<ColumnSortItem, ItemSelect<ColumnSortItem>>
	{
		/// <summary>Initialises a new instance of the <see cref="BoundItemCollectionSelect{TItem, TModelView}"/> class that is empty.</summary>
		/// <param name="funcCreateDest">The function used to generate the view from scratch.</param>
		public ColumnSortItemCollection(Func<ColumnSortItem, ItemSelect<ColumnSortItem>> funcCreateDest) : base(funcCreateDest) { }

		/// <summary>Marks the collection as having been examined thus not changed.</summary>
		public void ResetChanged()
		{
			// Resetting does not touch the items; any later edit to a type or direction makes
			// HasChanged true again.
			ChangeCount = 0;
		}

		internal bool HasChanged()
		{
			return ChangeCount > 0;
		}

		/// <summary>Gets the value at a given key.</summary>
		public ItemSelect<ColumnSortItem> this[Column index] => FindEntry(item => ReferenceEquals(item.SortColumn, index));

		/// <summary>Performs the add logic locally.</summary>
		public void Add(Column column)
		{
			// Adding a column already in the sort never makes a duplicate: at the top it reverses
			// direction, lower down it moves to the top, keeping its type and direction.
			int n = IndexOf(item => ReferenceEquals(item.SortColumn, column));

			if (n == -1)
			{
				// The column is not in the collection. Insert it.
				Insert(0, new ColumnSortItem(column));
			}
			else
			{
				ColumnSortItem view = this[n].Model;

				// The column is already in the collection.
				if (n == 0)
				{
					// The column is the most significant. Reverse it.
					view.SortAscending = !view.SortAscending;
				}
				else
				{
					// The column is lower. Bring it to the top.
					RemoveAt(n);
					Insert(0, view);
				}
			}
		}

		/// <summary>Removes all occurrences of a specified column from the collection.</summary>
		/// <param name="column">The column to remove.</param>
		public void Remove(Column column)
		{
			RemoveAll(item => ReferenceEquals(item.SortColumn, column));
		}

		/// <summary>Return The zero-based index for the element the text string describes in the collection.</summary>
		/// <param name="strName">The column name to look for.</param>
		/// <returns>The zero-based index of the element with that name or -1 otherwise</returns>
		public int IndexOf(string strName)
		{
			for (int intIndex = 0; intIndex < Count; intIndex++)
			{
				// Names are compared with the current culture and case-sensitively, so the result
				// can differ between user locales.
				if (String.Compare(this[intIndex].Model.SortColumn.Name, strName, StringComparison.CurrentCulture) == 0)
				{
					return intIndex;
				}
			}

			return -1;
		}

		/// <summary>When overridden, adds the item the Model is interested in for a hook to the View Model.</summary>
		protected override void OnItemAdded(ItemSelect<ColumnSortItem> tModelView)
		{
			// The owner is set so that edits to this item bump the collection's change count.
			tModelView.Model.Owner = this;
			base.OnItemAdded(tModelView);
		}

		/// <summary>When overridden, removes an item of interest from the View Model.</summary>
		protected override void OnItemRemoving(ItemSelect<ColumnSortItem> tModelView)
		{
			tModelView.Model.Owner = null;
			base.OnItemRemoving(tModelView);
		}

		/// <summary>
		/// When overridden, clear all entries in the view model, provides a way to dispose of the elements properly.
		/// </summary>
		protected override void OnListClearing()
		{
			// Clear the Owner of every entry before the collection is emptied.
			for (int n = 0; n < Count; n++)
			{
				this[n].Model.Owner = null;
			}

			base.OnListClearing();
		}

		/// <summary>When overridden, raises a collection change event on a collection reset.</summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
		{
			// Only a Reset can reach this overload; any other action throws, so a wrong event kind
			// fails at once instead of reaching a bound view.
			if (changeAction != NotifyCollectionChangedAction.Reset)
				throw new AccessViolationException();

			base.OnCollectionChanged(changeAction);
		}

		/// <summary>When overridden, raises a collection change event on an collection update on an item.</summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ColumnSortItem> value, int intIndex)
		{
			// Single-item events must be Add or Remove; Replace is not expected from this
			// collection.
			if (changeAction != NotifyCollectionChangedAction.Add
			 && changeAction != NotifyCollectionChangedAction.Remove)
				throw new AccessViolationException();

			base.OnCollectionChanged(changeAction, value, intIndex);
		}

		/// <summary>When overridden, raises a collection change event on an collection update on an item.</summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ColumnSortItem> value, int intIndex, int oldIndex)
		{
			// Only Move carries an old index, so any other action here throws.
			if (changeAction != NotifyCollectionChangedAction.Move)
				throw new AccessViolationException();

			base.OnCollectionChanged(changeAction, value, intIndex, oldIndex);
		}

		/// <summary>
		/// Increments the number of changes that have been made to the listing table. Initially zero, this gets incremented by user input on a per column basis.
		/// </summary>
		internal void _IncChangeCount()
		{
			++ChangeCount;
		}
	}
}
