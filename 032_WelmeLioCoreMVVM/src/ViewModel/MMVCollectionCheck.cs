/*
 * Adds check state to a selection view whose items are ItemCheck wrappers around models. The
 * checked count is cached, with -1 meaning stale. Adding or removing a checked item, clearing the
 * list and any check change mark it stale, and CheckedCount recounts on its next read, treating a
 * null IsChecked as unchecked. NotifyCheckChanged raises CheckChanged for a single ItemCheck item.
 * The SetCheckedItems overloads change many items inside a HoldState hold and then raise a single
 * CheckChanged with a null item when Release returns true.
 */
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Events;
using WelmeLio.Core.MVVM.Events;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.MVVM.ViewModel
{
	public class MMVCollectionCheck<TModel, TModelView> :
		MMVCollectionSelect<TModel, TModelView>,
		ICheckableContainer_Int<TModel>
		where TModelView : ItemCheck<TModel>
	{
		private event CheckChangeEventDelegate<TModel, TModelView> _evntCheckChanged;

		/// <summary>
		/// -1 means the count must be recomputed before use.
		/// </summary>
		private int _intCheckedCount =
			-1;
		private readonly HoldState _holdCheckChange =
			new HoldState();

		public MMVCollectionCheck(IObservableCollectionIndexed<TModel> observableSource, Func<TModel, TModelView> funcCreateDest) :
			base(observableSource, funcCreateDest)
		{ }

		public int CheckedCount
		{
			get
			{
				if (_intCheckedCount == -1)
				{
					_intCheckedCount =
						this.ItemCollection.Count(l => l.IsChecked ?? false);
				}

				return _intCheckedCount;
			}
		}

		public IList<TModel> GetCheckedItems()
		{
			return
				this.ItemCollection
					.Where(m => m.IsChecked ?? false)
					.Select(m => m.Model)
					.ToList();
		}

		/// <summary>
		/// Checks exactly the listed models and unchecks every other item; models are matched by
		/// their default equality, and duplicates count once.
		/// </summary>
		public void SetCheckedItems(IEnumerable<TModel> enumItems)
		{
			HashSet<TModel> hastModel =
				new HashSet<TModel>(enumItems);

			_holdCheckChange.Hold();

			foreach (TModelView tModelView in this.ItemCollection)
			{ tModelView.IsChecked = hastModel.Contains(tModelView.Model); }

			if (_holdCheckChange.Release())
			{ OnCheckChanged(null); }
		}

		/// <summary>
		/// Sets bCheck, which may be null, only on the listed models and leaves other items as they
		/// were.
		/// </summary>
		public void SetCheckedItems(IEnumerable<TModel> enumItems, bool? bCheck)
		{
			HashSet<TModel> hastModel =
				new HashSet<TModel>(enumItems);

			_holdCheckChange.Hold();

			foreach (TModelView tModelView in this.ItemCollection)
			{ if (hastModel.Contains(tModelView.Model)) { tModelView.IsChecked = bCheck; } }

			if (_holdCheckChange.Release())
			{ OnCheckChanged(null); }
		}

		/// <summary>
		/// Every item takes whatever funcCheck returns for its model.
		/// </summary>
		public void SetCheckedItems(Func<TModel, bool?> funcCheck)
		{
			_holdCheckChange.Hold();

			foreach (TModelView tModelView in this.ItemCollection)
			{ tModelView.IsChecked = funcCheck(tModelView.Model); }

			if (_holdCheckChange.Release())
			{ OnCheckChanged(null); }
		}

		/// <summary>
		/// Only items whose model funcSelect accepts are changed.
		/// </summary>
		public void SetCheckedItems(Func<TModel, bool> funcSelect, bool? bCheck)
		{
			_holdCheckChange.Hold();

			foreach (TModelView tModelView in this.ItemCollection)
			{ if (funcSelect(tModelView.Model)) { tModelView.IsChecked = bCheck; } }

			if (_holdCheckChange.Release())
			{ OnCheckChanged(null); }
		}

		public event CheckChangeEventDelegate<TModel, TModelView> CheckChanged
		{
			add
			{ _evntCheckChanged += value; }
			remove
			{ _evntCheckChanged -= value; }
		}

		protected virtual void OnCheckChanged(ItemCheck<TModel> item)
		{
			// Any check change may move the count, so the count is recomputed on its next read.
			_intCheckedCount = -1;
			if (_evntCheckChanged != null)
			{ _evntCheckChanged(this, new CheckChangeEventEventArgs<TModel, TModelView>(item)); }
		}

		protected override void OnItemAdded(TModelView tModelView)
		{
			// An item added already checked changes the count.
			if (tModelView.IsChecked ?? false)
			{ _intCheckedCount = -1; }

			base.OnItemAdded(tModelView);
		}

		/// <summary>
		/// Only a checked item changes the count when it leaves.
		/// </summary>
		protected override void OnItemRemoving(TModelView tModelView)
		{
			if (tModelView.IsChecked ?? false)
			{ _intCheckedCount = -1; }

			base.OnItemRemoving(tModelView);
		}

		protected override void OnListClearing()
		{
			_intCheckedCount = -1;

			base.OnListClearing();
		}

		void ICheckableContainer_Int<TModel>.NotifyCheckChanged(ICheckableItem<TModel> item)
		{
			ItemCheck<TModel> itemCheck =
				item as ItemCheck<TModel>;

			// Items that are not ItemCheck are ignored and do not invalidate the count; while a bulk
			// set holds notices, the change is only marked for its single event.
			if (itemCheck != null && _holdCheckChange.EventTest())
			{ OnCheckChanged(itemCheck); }
		}
	}
}
