/*
 * Mirrors an observable indexed model collection as a list of model views, one per model, each
 * made by the supplied factory and kept at the same index. Two parallel lists hold the models and
 * their views. Every change event from the source is applied to both lists at the index it
 * reports, then raised again as a standard collection change, with Count notified for additions,
 * removals and resets. Derived classes hook view creation and removal through the virtual
 * OnItemAdded, OnItemRemoving and OnListClearing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;

namespace WelmeLio.Core.MVVM.ViewModel
{
	/// <summary>
	/// [Modifiable Model-View Collection] Keeps one model view entry, made by funcCreateDest, for
	/// each model of an observable source, in the source's order.
	/// </summary>
	public class MMVCollectionBase<TModel, TModelView> :
		NotificationObject,
		IEnumerable<TModelView>,
		INotifyCollectionChanged
	{
		/// <summary>
		/// Kept parallel to _lisTModelView, with the same length and order, so the model at an
		/// index is the one its view was made from; Changed events compare against it.
		/// </summary>
		private readonly List<TModel> _lisTModel = new List<TModel>();
		private readonly List<TModelView> _lisTModelView = new List<TModelView>();
		private readonly Func<TModel, TModelView> _funcCreateDest;
		private readonly IObservableCollectionIndexed<TModel> _observableSource;

		public MMVCollectionBase(IObservableCollectionIndexed<TModel> observableSource, Func<TModel, TModelView> funcCreateDest)
		{
			_funcCreateDest = funcCreateDest;
			_observableSource = observableSource;
			// Subscribing first and then loading leaves the mirror in step with the source from
			// construction on.
			_observableSource.CollectionChanged += ObservableSource_CollectionChanged;
			this.Load();
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public IObservableCollectionIndexed<TModel> ObservableSource => _observableSource;

		public int Count => _lisTModelView.Count;

		public TModelView this[int intIndex] => _lisTModelView[intIndex];

		protected IEnumerable<TModelView> ItemCollection => _lisTModelView;

		public IEnumerator<TModelView> GetEnumerator() => _lisTModelView.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => _lisTModelView.GetEnumerator();

		protected virtual void OnItemAdded(TModelView tModelView)
		{ }

		protected virtual void OnItemRemoving(TModelView tModelView)
		{ }

		protected virtual void OnListClearing()
		{ }

		private void Load()
		{
			// Appends each source model at the end, so the views start in the source's order; no
			// collection change is raised for these.
			foreach (TModel tModel in _observableSource)
				this.Insert(_lisTModelView.Count, tModel);
		}

		private void Insert(int intIndex, TModel tModel)
		{
			// The view is created before either list changes, so a factory that throws leaves both
			// lists untouched.
			TModelView tModelView = _funcCreateDest(tModel);
			_lisTModel.Insert(intIndex, tModel);
			_lisTModelView.Insert(intIndex, tModelView);
			// The hook runs after both inserts, so it sees the view already in the collection.
			this.OnItemAdded(tModelView);
		}

		private TModelView RemoveAt(int intIndex)
		{
			TModelView tModelView = _lisTModelView[intIndex];
			// The hook runs while the view is still in both lists.
			this.OnItemRemoving(tModelView);
			_lisTModel.RemoveAt(intIndex);
			_lisTModelView.RemoveAt(intIndex);
			return tModelView;
		}

		private void ObservableSource_CollectionChanged(IObservableCollectionIndexed<TModel> sender, CollectionChangeEventIndexedEventArgs<TModel> args)
		{
			switch (args.ChangeAction)
			{
				case CollectionChangeAction.Added:
					// The source already holds the new model at args.Index, so it is read from the
					// sender.
					this.Insert(args.Index, sender[args.Index]);
					this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _lisTModelView[args.Index], args.Index));
					RaisePropertyChanged(nameof(Count));
					break;

				case CollectionChangeAction.Removed:
				{
					TModelView tModelView = this.RemoveAt(args.Index);
					this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, tModelView, args.Index));
					RaisePropertyChanged(nameof(Count));
					break;
				}

				case CollectionChangeAction.Moved:
				{
					// Index is where the item now is and OtherIndex where it came from.
					TModel tModel = _lisTModel[args.OtherIndex];
					TModelView tModelView = _lisTModelView[args.OtherIndex];
					// Example: a move from 3 to 1 removes entry 3 and reinserts it at 1, shifting
					// old entries 1 and 2 to 2 and 3; Count is unchanged, so no Count notification
					// is raised.
					_lisTModel.RemoveAt(args.OtherIndex);
					_lisTModelView.RemoveAt(args.OtherIndex);
					_lisTModel.Insert(args.Index, tModel);
					_lisTModelView.Insert(args.Index, tModelView);
					this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, tModelView, args.Index, args.OtherIndex));
					break;
				}

				case CollectionChangeAction.Changed:
				{
					// Only a model replaced in its slot needs a new entry; an edited model keeps its entry.
					TModel tModel = sender[args.Index];
					// A replaced model goes through OnItemRemoving for the old view and
					// OnItemAdded for the new one before Replace is raised; an identical reference
					// raises nothing.
					if (!ReferenceEquals(_lisTModel[args.Index], tModel))
					{
						TModelView tModelViewOld = this.RemoveAt(args.Index);
						this.Insert(args.Index, tModel);
						this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, _lisTModelView[args.Index], tModelViewOld, args.Index));
					}
					break;
				}

				case CollectionChangeAction.Reset:
					// OnListClearing is the only hook called for the dropped views, with no
					// OnItemRemoving per item, while Load calls OnItemAdded for each rebuilt view.
					this.OnListClearing();
					_lisTModel.Clear();
					_lisTModelView.Clear();
					this.Load();
					this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					RaisePropertyChanged(nameof(Count));
					break;
			}
		}

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			CollectionChanged?.Invoke(this, args);
		}
	}
}
