/*
 * Mirrors an indexed observable model collection into a BoundItemCollection typed by model and
 * view model, so Target is exposed with its concrete type. Every source event is applied to the
 * target immediately, because this adaptor has no hold or counting. The optional lifetime flag
 * loads the target from the source at construction and clears it when disposed.
 */
using System;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList;

namespace WelmeLio.Core.MVVM.ListSync {
    public class ObservableToBoundAdaptorTyped<TModel, TViewModel> : IDisposable
        where TViewModel : class, IViewModelItem<TModel> {

        private bool _bDisposed;
        private IObservableCollectionIndexed<TModel> _observableSource;
        /// <summary>
        /// Concrete target type, so the Insert, RemoveAt, MoveTo, Clear and Load calls bind to
        /// BoundItemCollection's own members.
        /// </summary>
        private BoundItemCollection<TModel, TViewModel> _collectionTarget;
        /// <summary>
        /// When true, the target's content follows this adaptor's lifetime: it is loaded here and
        /// cleared on Dispose.
        /// </summary>
        private readonly bool _syncContentWithLifetime;

        public ObservableToBoundAdaptorTyped(IObservableCollectionIndexed<TModel> observableSource, BoundItemCollection<TModel, TViewModel> collectionTarget, bool syncContentWithLifetime = false) {
            this._observableSource = observableSource;
            this._collectionTarget = collectionTarget;
            _syncContentWithLifetime = syncContentWithLifetime;

            if (_syncContentWithLifetime) {
                // The load happens before subscribing, so the existing content is copied once and
                // not replayed through events.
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
            // The body runs only on the first call. On the finalizer path only the flag is set.
            if (!this._bDisposed) {
                if (bDisposing) {
                    // Removing the handler stops later source changes from reaching the target and
                    // releases the source's reference to this adaptor.
                    _observableSource.CollectionChanged -= Source_CollectionChanged;
                    if (_syncContentWithLifetime) {
                        // Cleared only when the adaptor filled the target itself at construction.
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

        ~ObservableToBoundAdaptorTyped() {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            this.DisposeObject(false);
        }

        public IObservableCollectionIndexed<TModel> Source { get { return _observableSource; } }
        public BoundItemCollection<TModel, TViewModel> Target { get { return _collectionTarget; } }

        private void Source_CollectionChanged(IObservableCollectionIndexed<TModel> sender, CollectionChangeEventIndexedEventArgs<TModel> args) {
            // No hold flag here: each change is applied as it arrives, so the target follows the
            // source event by event.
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
                case CollectionChangeAction.Reseting:
                    // Reseting clears the target, and the Reset that follows reloads it from the
                    // sender.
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
