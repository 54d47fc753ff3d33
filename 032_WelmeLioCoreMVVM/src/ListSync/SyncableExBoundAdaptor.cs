/*
 * Synchronises an indexed syncable model collection and a bound collection of view models in both
 * directions. Source events are replayed on the target, and the target's NotifyCollectionChanged
 * events are replayed on the source. One flag per direction is raised while a change is being
 * applied, so the echo event from the other collection is ignored instead of being sent back. No
 * initial load is done, so both collections must already match for their indexes to line up.
 * Dispose only detaches both handlers.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList;

namespace WelmeLio.Core.MVVM.ListSync {
    public class SyncableExBoundAdaptor<TModel, TViewModel> : IDisposable
        where TViewModel : class, IViewModelItem<TModel> {

        private bool _bDisposed;
        private readonly ISyncableCollectionIndexed<TModel> _observableSource;
        /// <summary>
        /// True only while a source change is being written into the target.
        /// Target_CollectionChanged checks it to drop the echo.
        /// </summary>
        private bool _bSourceUpdating;

        private readonly BoundItemCollection<TModel, TViewModel> _collectionTarget;
        /// <summary>
        /// True only while a target change is being written into the source.
        /// Source_CollectionChanged checks it to drop the echo.
        /// </summary>
        private bool _bTargetUpdating;

        public SyncableExBoundAdaptor(ISyncableCollectionIndexed<TModel> observableSource, BoundItemCollection<TModel, TViewModel> collectionTarget) {
            this._observableSource = observableSource;
            this._collectionTarget = collectionTarget;

            _observableSource.CollectionChanged += Source_CollectionChanged;
            // Both subscriptions are needed for the two-way flow; removing either one makes the
            // sync one-way.
            _collectionTarget.CollectionChanged += Target_CollectionChanged;
        }

        public void Dispose() {
            this.DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Specific cleanup.
        /// </summary>
        private void DisposeObject(bool bDisposing) {
            if (!this._bDisposed) {
                if (bDisposing) {
                    _observableSource.CollectionChanged -= Source_CollectionChanged;
                    _collectionTarget.CollectionChanged -= Target_CollectionChanged;
                }
            }
            this._bDisposed = true;
        }

        protected bool Disposed {
            get {
                return this._bDisposed;
            }
        }

        protected void ThrowIfDisposed() {
            if (this._bDisposed) {
                throw new System.ObjectDisposedException(this.GetType().FullName);
            }
        }

        ~SyncableExBoundAdaptor() {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            this.DisposeObject(false);
        }

        private void Source_CollectionChanged(IObservableCollectionIndexed<TModel> sender, CollectionChangeEventIndexedEventArgs<TModel> args) {
            // Example: a view model added to the target raises _bTargetUpdating and inserts the
            // model into the source. The source's resulting Added event then lands here and is
            // skipped.
            if (!_bTargetUpdating) {
                try {
                    _bSourceUpdating = true;

                    switch (args.ChangeAction) {
                        case CollectionChangeAction.Added:
                            // The item is read from the source at args.Index, which must already
                            // hold the new model.
                            this._collectionTarget.Insert(args.Index, sender[args.Index]);
                            break;
                        case CollectionChangeAction.Removed:
                            this._collectionTarget.RemoveAt(args.Index);
                            break;
                        case CollectionChangeAction.Moved:
                            this._collectionTarget.MoveTo(args.OtherIndex, args.Index);
                            break;
                        case CollectionChangeAction.Reseting:
                            this._collectionTarget.Clear();
                            break;
                        case CollectionChangeAction.Reset:
                            // Unlike the other adaptors, a Reset here clears the target and
                            // re-adds each model in source order. Every Add raises a target event,
                            // and Target_CollectionChanged ignores those while _bSourceUpdating is
                            // true.
                            this._collectionTarget.Clear();
                            if (sender.Count > 0) {
                                foreach (var model in sender) {
                                    this._collectionTarget.Add(model);
                                }
                            }
                            break;
                        default:
                            // do nothing
                            break;
                    }
                } finally {
                    // Cleared in finally, so an exception while updating the target cannot leave
                    // every later target change ignored.
                    _bSourceUpdating = false;
                }
            }
        }

        private void Target_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (!_bSourceUpdating) {
                // The cast sender is used only by the Reset branch to read the view models back.
                var target = sender as BoundItemCollection<TModel, TViewModel>;

                try {
                    _bTargetUpdating = true;

                    switch (e.Action) {
                        case NotifyCollectionChangedAction.Add:
                            for (int i = 0; i < e.NewItems.Count; i++) {
                                // New items go into consecutive source positions. Example: two
                                // items added at index 3 are inserted at 3 and 4.
                                _observableSource.Insert(e.NewStartingIndex + i, ((TModel)e.NewItems[i]));
                            }
                            break;
                        case NotifyCollectionChangedAction.Remove:
                            for (int i = 0; i < e.OldItems.Count; i++) {
                                // The same OldStartingIndex is used each time because each removal
                                // shifts later items down. Example: two items removed at 5 take
                                // out source[5] twice, which removes the items that were at 5 and
                                // 6.
                                _observableSource.RemoveAt(e.OldStartingIndex);
                            }
                            break;
                        case NotifyCollectionChangedAction.Replace:
                            for (int i = 0; i < e.NewItems.Count; i++) {
                                // Each replaced position is removed and then refilled at the same
                                // index, so the source's count stays the same.
                                _observableSource.RemoveAt(e.NewStartingIndex + i);
                                _observableSource.Insert(e.NewStartingIndex + i, (TModel)e.NewItems[i]);
                            }
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            // The source is cleared, then each view-model's Model is appended in target order.
                            _observableSource.Clear();
                            if (target.Count > 0) {
                                foreach (var viewModel in target) {
                                    // The source's own events from these Adds are ignored because
                                    // _bTargetUpdating is set.
                                    _observableSource.Add(viewModel.Model);
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Move:
                            break;
                    }
                } finally {
                    // Reset even when writing to the source throws, so later source changes still
                    // reach the target.
                    _bTargetUpdating = false;
                }
            }
        }
    }
}
