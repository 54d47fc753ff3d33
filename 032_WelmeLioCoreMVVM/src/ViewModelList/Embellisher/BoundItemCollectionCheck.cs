/*
 * Adds tri-state check tracking to a BoundItemCollectionEdit of ItemCheck views.
 * NotifyCheckChanged, the container entry for reports from items, raises CheckChanged for that
 * item; the SetCheckedItems methods hold those reports while they change many items, then raise
 * one CheckChanged with a null item. CheckedCount is cached and recounted on demand, and
 * OnCheckChanged, adding or removing a checked view, and clearing all mark the cache stale.
 */
using WelmeLio.Core.Events;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.MVVM.ViewModelList.Embellisher {
    public class BoundItemCollectionCheck<TModel, TViewModel> : BoundItemCollectionEdit<TModel, TViewModel>, ICheckableContainer_Int<TModel>
        where TViewModel : ItemCheck<TModel>, IViewModelItem<TModel> {
        private event BoundCheckChangeEventDelegate<TModel, TViewModel> _evntCheckChanged;

        public BoundItemCollectionCheck(Func<TModel, TViewModel> funcCreateDest) : base(funcCreateDest) { }

        /// <summary>
        /// -1 means stale; CheckedCount recounts only then, counting IsChecked == true, so null and
        /// false both count as unchecked.
        /// </summary>
        private int _intCheckedCount = -1;

        /// <summary>
        /// Held by the SetCheckedItems methods, so per-item reports are skipped during a bulk
        /// change.
        /// </summary>
        private readonly HoldState _holdCheckChange = new HoldState();

        public int CheckedCount {
            get {
                if (_intCheckedCount == -1) {
                    _intCheckedCount = this.Count(l => l.IsChecked == true);
                }
                return _intCheckedCount;
            }
        }

        public IList<TModel> GetCheckedItems() {
            return this.Where(m => m.IsChecked == true).Select(m => m.Model).ToList();
        }

        public void SetCheckedItems(IEnumerable<TModel> enumItems) {
            // The HashSet uses the default equality of TModel, not the collection's comparer, and
            // throws for a null sequence.
            var s = new HashSet<TModel>(enumItems);

            _holdCheckChange.Hold();

            // Every view is written: members of the set get true, the rest false.
            foreach (TViewModel l in this) {
                l.IsChecked = s.Contains(l.Model);
            }
            // One summary event with a null item is raised when the release reports true.
            if (_holdCheckChange.Release()) {
                OnCheckChanged(null);
            }
        }

        /// <summary>
        /// Only views whose model is in the set change; the others keep their state.
        /// </summary>
        public void SetCheckedItems(IEnumerable<TModel> enumItems, bool? bCheck) {
            var s = new HashSet<TModel>(enumItems);

            _holdCheckChange.Hold();

            foreach (TViewModel l in this) {
                if (s.Contains(l.Model)) {
                    l.IsChecked = bCheck;
                }
            }
            if (_holdCheckChange.Release()) {
                OnCheckChanged(null);
            }
        }

        public void SetCheckedItems(Func<TModel, bool?> funcCheck) {
            _holdCheckChange.Hold();

            // Each view takes whatever the function returns, null included.
            foreach (TViewModel l in this) {
                l.IsChecked = funcCheck.Invoke(l.Model);
            }

            if (_holdCheckChange.Release()) {
                OnCheckChanged(null);
            }
        }

        public void SetCheckedItems(Func<TModel, bool> funcSelect, bool? bCheck) {
            _holdCheckChange.Hold();
            foreach (TViewModel l in this) {
                if (funcSelect(l.Model)) {
                    l.IsChecked = bCheck;
                }
            }

            if (_holdCheckChange.Release()) {
                OnCheckChanged(null);
            }
        }

        public event BoundCheckChangeEventDelegate<TModel, TViewModel> CheckChanged {
            add { _evntCheckChanged += value; }
            remove { _evntCheckChanged -= value; }
        }

        /// <summary>
        /// The cache is cleared before handlers run, so a handler reading CheckedCount sees the new
        /// count.
        /// </summary>
        protected virtual void OnCheckChanged(ItemCheck<TModel> item) {
            _intCheckedCount = -1;
            if (_evntCheckChanged != null) {
                _evntCheckChanged(this, new BoundCheckChangeEventArgs<TModel>(item));
            }
        }

        protected override void OnItemAdded(TViewModel tModelView) {
            // An item added already checked changes the count.
            if (tModelView.IsChecked == true) {
                _intCheckedCount = -1;
            }

            base.OnItemAdded(tModelView);
        }

        /// <summary>
        /// Removing a checked view lowers the count, so the cache is cleared.
        /// </summary>
        protected override void OnItemRemoving(TViewModel tModelView) {
            if (tModelView.IsChecked == true) {
                _intCheckedCount = -1;
            }

            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing() {
            _intCheckedCount = -1;
            base.OnListClearing();
        }

        void ICheckableContainer_Int<TModel>.NotifyCheckChanged(ICheckableItem<TModel> item) {
            // Reports from items that are not ItemCheck, or that arrive while a bulk change holds
            // reports, are ignored.
            if (item is ItemCheck<TModel> modelCheck && _holdCheckChange.EventTest()) {
                OnCheckChanged(modelCheck);
            }
        }
    }
}
