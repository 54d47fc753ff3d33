/*
 * Base class for view models. Each instance keeps a parent link, and these links form a chain that
 * is walked upward to find the nearest IViewModelMain and its mediator. The view-manager service
 * is looked up lazily on first use. Disposal runs the subclass's cleanup, unregisters from the
 * scoped and application-wide mediators, and then detaches from the parent. Every parent change
 * goes through a private setter that calls the overridable changing and changed hooks around the
 * assignment.
 */
using System;
using System.Linq;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.EntityRelationship.Resources;
using WelmeLio.Core.Architecture.ZoneManager.Resources;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.EntityRelationship.Helper;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Service;

namespace WelmeLio.Core.MVVM.EntityRelationship.Implimentation {
    public abstract class BaseViewModel : NotificationObject, IViewModel {

        // Cleanup
        // http://stackoverflow.com/questions/970205/how-do-i-properly-clean-up-not-just-unmanaged-resources-but-also-managed-obje
        private bool _bDisposed;

        /// <summary>
        /// ModelHelper.FindParent follows these links upward, so ScopedMediator only finds a
        /// mediator while this chain reaches an IViewModelMain.
        /// </summary>
        private IViewModel _parentViewModel;

        /// <summary>
        /// Null until ViewManager is first read; then it holds whatever the service locator
        /// returned.
        /// </summary>
        private IViewManagerService _viewManagerService;

        protected BaseViewModel() { }

        protected BaseViewModel(IViewModel parentViewModel) {

            ParentViewModel = parentViewModel;
        }

        protected virtual void DisposeObject() { }

        protected bool Disposed { get { return _bDisposed; } }

        protected void _CheckDisposed() {
            if (_bDisposed) {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        /// <summary>
        /// Cleanup runs only on the disposing path and only once. DisposeObject runs first, so
        /// subclasses can still reach their parent and scoped mediator while they clean up.
        /// </summary>
        private void Dispose(bool bDisposing) {
            if (bDisposing) {
                if (!_bDisposed) {

                    DisposeObject();

                    // This must come before the parent is cleared. ScopedMediator walks the parent
                    // chain, so once detached it would only find a mediator if this object were
                    // itself an IViewModelMain.
                    ScopedMediator?.UnRegister(this);

                    // remove from local itinerary
                    // global itinerary
                    Architecture.EntityRelationship.ApplicationInstance.Current.Mediator.UnRegister(this);

                    // detach chain
                    ParentViewModel = null;

                }
            }
            _bDisposed = true;
        }

        public void Dispose() {

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~BaseViewModel() {

            // The finalizer passes false, so no hooks, unregistering or parent changes happen on
            // this path.
            Dispose(false);
        }

        public IViewModel ParentViewModel {
            get { return _parentViewModel; }
            private set {
                // Assigning the current parent again, including null to null, fires neither hook.
                if (!object.Equals(_parentViewModel, value)) {
                    OnParentModelChanging();
                    _parentViewModel = value;
                    OnParentModelChanged();
                }
            }
        }

        /// <summary>
        /// Recomputed on every read. FindParent checks this object first, so a main view model gets
        /// its own mediator. The result is null when no IViewModelMain is in the chain.
        /// </summary>
        protected ModelMediator ScopedMediator { get { return ModelHelper.FindParent<IViewModelMain>(this)?.Mediator; } }

        public IViewManagerService ViewManager {
            get {
                if (_viewManagerService == null) {
                    // A null result is not cached, so the next read locates the service again.
                    _viewManagerService = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
                }
                return _viewManagerService;
            }
        }

        protected virtual void OnParentModelChanging() {

        }

        protected virtual void OnParentModelChanged() {

        }

        /// <summary>
        /// The only public way to reparent, since the setter is private. The hooks fire only when
        /// the new parent differs from the current one.
        /// </summary>
        public void MoveToNewParentModel(IViewModel parentNew) {
            ParentViewModel = parentNew;
        }
    }
}
