/*
 * Mirrors changes in an indexed observable model collection into a bound item collection. It
 * subscribes to the source's CollectionChanged event and replays each added, removed, moved or
 * reset change on the target at the same index. Updates can be held: while held, events are only
 * counted, and releasing reloads the whole target once if any were counted. With
 * syncContentWithLifetime set, the target is loaded from the source at construction and cleared on
 * disposal.
 */
using System;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList.Interface;

namespace WelmeLio.Core.MVVM.ListSync {
    public class ObservableToBoundAdaptor<TModel, TViewModel> : IDisposable
        where TViewModel : class, IViewModelItem<TModel> {

        private bool _bDisposed;
        private IObservableCollectionIndexed<TModel> _observableSource;
        private IBoundItemCollection _collectionTarget;
        /// <summary>
        /// Read-only flag that controls both the initial load and the clear on disposal.
        /// </summary>
        private readonly bool _syncContentWithLifetime;
        private bool _holdUpdates;
        /// <summary>
        /// Counts only events that arrive while held. ReleaseUpdates only checks whether it is
        /// above zero.
        /// </summary>
        private int _changeCount;

        public ObservableToBoundAdaptor(IObservableCollectionIndexed<TModel> observableSource, IBoundItemCollection collectionTarget, bool syncContentWithLifetime = false) {
            this._observableSource = observableSource;
            this._collectionTarget = collectionTarget;
            _syncContentWithLifetime = syncContentWithLifetime;

            if (_syncContentWithLifetime) {
                // Loading happens before subscribing, so the target starts as a full copy and
                // later events are applied to it as index-based deltas.
                _collectionTarget.Load(_observableSource);
            }

            _observableSource.CollectionChanged += Source_CollectionChanged;
        }

        public void Dispose() {
            this.DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Specific cleanup.
        /// </summary>
        private void DisposeObject(bool bDisposing) {
            // Runs its body once; a second Dispose does nothing. On the finalizer path only the
            // flag is set and neither collection is touched.
            if (!this._bDisposed) {
                if (bDisposing) {
                    // Unsubscribing removes the source's reference to this adaptor through the
                    // handler delegate.
                    _observableSource.CollectionChanged -= Source_CollectionChanged;
                    if (_syncContentWithLifetime) {
                        _collectionTarget.Clear();
                    }

                    _observableSource = null;
                    _collectionTarget = null;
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

        ~ObservableToBoundAdaptor() {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            this.DisposeObject(false);
        }

        public IObservableCollectionIndexed<TModel> Source { get { return _observableSource; } }
        public IBoundItemCollection Target { get { return _collectionTarget; } }

        public void Refresh() {
            // Full reload from the source, whether or not updates are held.
            _collectionTarget.Load(_observableSource);
        }

        public void HoldUpdates() {
            // Nested holds neither reset the count nor stack. Example: Hold, Hold, three events,
            // then a single Release performs one Load and sets the count to 0.
            if (!_holdUpdates) {
                _holdUpdates = true;
                _changeCount = 0;
            }
        }

        public void ReleaseUpdates() {
            if (_holdUpdates) {
                _holdUpdates = false;
                // Example: if no events arrived during the hold, the target is left as it was and
                // is not reloaded.
                if (_changeCount > 0) {
                    _collectionTarget.Load(_observableSource);
                }
                _changeCount = 0;
            }
        }

        private void Source_CollectionChanged(IObservableCollectionIndexed<TModel> sender, Collections.Events.CollectionChangeEventIndexedEventArgs<TModel> args) {
            // Held events are counted and dropped, not queued; the reload on release takes the
            // source's current state instead.
            if (_holdUpdates) {
                _changeCount++;
                return;
            }

            switch (args.ChangeAction) {
                case CollectionChangeAction.Added:
                    // The new item is read from the source at args.Index, so the source must
                    // already contain it when the event fires.
                    this._collectionTarget.Insert(args.Index, sender[args.Index]);
                    break;
                case CollectionChangeAction.Removed:
                    this._collectionTarget.RemoveAt(args.Index);
                    break;
                case CollectionChangeAction.Moved:
                    this._collectionTarget.MoveTo(args.OtherIndex, args.Index);
                    break;
                // Reseting clears the target, and Reset loads it from the source, so the two
                // together rebuild the target.
                case CollectionChangeAction.Reseting:
                    this._collectionTarget.Clear();
                    break;
                case CollectionChangeAction.Reset:
                    this._collectionTarget.Load(sender);
                    break;
                // Any other change action leaves the target untouched.
                default:
                    // do nothing
                    break;
            }
        }
    }
}
