/*
 * Keeps a bound item collection in step with an indexed observable model collection, and is
 * generic only over the model type. Source events are replayed on the target by index. Holding
 * updates turns events into a count, and releasing triggers at most one full reload. The optional
 * lifetime flag loads the target on construction and clears it on disposal.
 */
using System;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList.Interface;

namespace WelmeLio.Core.MVVM.ListSync {
    public class ObservableToBoundAdaptorS<TModel> : IDisposable {

        private bool _bDisposed;
        private IObservableCollectionIndexed<TModel> _observableSource;
        private IBoundItemCollection _collectionTarget;
        /// <summary>
        /// Decides both the initial load in the constructor and the clear in DisposeObject.
        /// </summary>
        private readonly bool _syncContentWithLifetime;
        private bool _holdUpdates;
        /// <summary>
        /// Only meaningful while _holdUpdates is true; ReleaseUpdates tests it against zero.
        /// </summary>
        private int _changeCount;

        public ObservableToBoundAdaptorS(IObservableCollectionIndexed<TModel> observableSource, IBoundItemCollection collectionTarget, bool syncContentWithLifetime = false) {
            this._observableSource = observableSource;
            this._collectionTarget = collectionTarget;
            _syncContentWithLifetime = syncContentWithLifetime;

            if (_syncContentWithLifetime) {
                // Loaded before the handler is attached, so existing items are copied once and
                // only later changes arrive as events.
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
            // Guards against repeated disposal. The finalizer's call with false only records the
            // disposed state.
            if (!this._bDisposed) {
                if (bDisposing) {
                    // Detaching the handler first stops the source from calling into this adaptor
                    // after its fields are nulled.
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

        ~ObservableToBoundAdaptorS() {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            this.DisposeObject(false);
        }

        public IObservableCollectionIndexed<TModel> Source { get { return _observableSource; } }
        public IBoundItemCollection Target { get { return _collectionTarget; } }

        public void Refresh() {
            // Reloads the target from the source in full; the hold state is not consulted.
            _collectionTarget.Load(_observableSource);
        }

        public void HoldUpdates() {
            // A second HoldUpdates while already holding keeps the count collected so far.
            if (!_holdUpdates) {
                _holdUpdates = true;
                _changeCount = 0;
            }
        }

        public void ReleaseUpdates() {
            if (_holdUpdates) {
                _holdUpdates = false;
                // Example: five source changes during a hold lead to one Load here instead of five
                // separate edits.
                if (_changeCount > 0) {
                    _collectionTarget.Load(_observableSource);
                }
                _changeCount = 0;
            }
        }

        private void Source_CollectionChanged(IObservableCollectionIndexed<TModel> sender, CollectionChangeEventIndexedEventArgs<TModel> args) {
            // While held, changes are not applied one by one; only their number is kept.
            if (_holdUpdates) {
                _changeCount++;
                return;
            }

            switch (args.ChangeAction) {
                case CollectionChangeAction.Added:
                    // The item comes from the source at the reported index, which requires the
                    // source to hold it already.
                    this._collectionTarget.Insert(args.Index, sender[args.Index]);
                    break;
                case CollectionChangeAction.Removed:
                    this._collectionTarget.RemoveAt(args.Index);
                    break;
                case CollectionChangeAction.Moved:
                    this._collectionTarget.MoveTo(args.OtherIndex, args.Index);
                    break;
                // Reseting empties the target, and the Reset that follows fills it again from the
                // source.
                case CollectionChangeAction.Reseting:
                    this._collectionTarget.Clear();
                    break;
                case CollectionChangeAction.Reset:
                    this._collectionTarget.Load(sender);
                    break;
                // Unlisted actions are ignored.
                default:
                    // do nothing
                    break;
            }
        }
    }
}
