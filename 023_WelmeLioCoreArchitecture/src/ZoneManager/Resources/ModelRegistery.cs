/*
 * Holds the view models of one ZoneArea in a reference-keyed set and raises RegistryChangedChanged
 * with Added or Removed when an object enters or leaves it. Lookups match any stored object
 * castable to the requested type, in the set's own order. Models can be created through the
 * application's service container, each given a new ZoneModel under the owning area. Remove only
 * drops an object, while Destroy, Set and Clear also dispose it. After InternalDispose the set is
 * null and every public call returns null or does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Architecture.ZoneManager.Events;
using WelmeLio.Core.Text.Serialisation.Helper;

namespace WelmeLio.Core.Architecture.ZoneManager.Resources
{
    public class ModelRegistery
    {
        private ZoneArea _zoneAreaOwner;
        private HashSet<object> _objectStore = null;

        internal ModelRegistery(ZoneArea zoneAreaOwner)
        {
            _zoneAreaOwner = zoneAreaOwner;
            _objectStore = new HashSet<object>(ReferenceComparer<object>.Default);
        }

        /// <summary>
        /// Disposes every stored object without raising Removed events. The field is nulled before
        /// disposing, so any call made from a Dispose method sees the registry as already torn
        /// down.
        /// </summary>
        internal void InternalDispose()
        {
            if (_objectStore != null)
            {
                HashSet<object> colViewModel = _objectStore;

                _objectStore = null;

                foreach (object viewModel in colViewModel)
                {
                    CheckDispose(viewModel);
                }
            }

            _zoneAreaOwner = null;
        }

        public event RegistryChangedEventDelegate RegistryChangedChanged;

        protected virtual void OnRegistryChangedChanged(object viewModel, StateChange stateChange)
        {
            if (RegistryChangedChanged != null)
            {
                RegistryChangedChanged(this, new RegistryChangedEventEventArgs(viewModel, stateChange));
            }
        }

        /// <summary>
        /// The service container is found through the nearest ZoneApplication at or above the
        /// owning area; without one the result is null and nothing is added.
        /// </summary>
        public TViewModel AddCreate<TViewModel>() where TViewModel : class
        {
            if (_objectStore == null)
                return default(TViewModel);

            ZoneApplication objAppZone = _zoneAreaOwner.FindParent<ZoneApplication>();
            TViewModel objViewModel = null;

            if (objAppZone != null)
            {
                // The new ZoneModel has the owning area as parent, so the created model resolves
                // its registry and mediator back to this area.
                objViewModel = objAppZone.Services.CreateModel<TViewModel>(_zoneAreaOwner.CreateModelZone());
                Add(objViewModel);
            }

            return objViewModel;
        }

        public TViewModel LocateCreate<TViewModel>() where TViewModel : class
        {
            if (_objectStore == null)
                return default(TViewModel);

            // Any stored object assignable to TViewModel counts, so an existing subclass instance
            // is returned instead of a new one being created.
            TViewModel objViewModel = Find<TViewModel>().FirstOrDefault();

            if (objViewModel == null)
            {
                objViewModel = AddCreate<TViewModel>();
            }

            return objViewModel;
        }

        /// <summary>
        /// Every object assignable to TViewModel is disposed and removed first, then one TInstance
        /// is created and added.
        /// </summary>
        public TViewModel Set<TViewModel, TInstance>() where TViewModel : class where TInstance: class, TViewModel
        {
            if (_objectStore == null)
                return default(TViewModel);

            Destroy<TViewModel>();

            return AddCreate<TInstance>();
        }

        public TViewModel Add<TViewModel>(TViewModel viewModel) where TViewModel : class
        {
            if (_objectStore == null)
                return default(TViewModel);
            
            if (viewModel != null)
            {
                // HashSet.Add returns false for an object already stored, so a repeat Add raises
                // no second Added event.
                if (_objectStore.Add(viewModel))
                {
                    OnRegistryChangedChanged(viewModel, StateChange.Added);
                }
            }

            return viewModel;
        }

        public TViewModel Set<TViewModel>(TViewModel viewModel) where TViewModel : class
        {
            if (_objectStore == null)
                return default(TViewModel);

            Destroy<TViewModel>();

            if (viewModel != null)
            {
                if (_objectStore.Add(viewModel))
                {
                    OnRegistryChangedChanged(viewModel, StateChange.Added);
                }
            }

            return viewModel;
        }

        public TViewModel Locate<TViewModel>() where TViewModel : class
        {
            if (_objectStore == null)
                return default(TViewModel);

            return (Find<TViewModel>().FirstOrDefault());
        }

        /// <summary>
        /// Returns the first stored TViewModel for which the filter returns true, or null when none
        /// does.
        /// </summary>
        public TViewModel Locate<TViewModel>(Func<TViewModel, bool> funcFilter) where TViewModel : class
        {
            if (_objectStore == null)
                return default(TViewModel);

            foreach (TViewModel viewModel in Find<TViewModel>())
            {
                if (funcFilter(viewModel) == true)
                {
                    return viewModel;
                }
            }

            return null;
        }

        public void Remove(object viewModel)
        {
            if (_objectStore == null)
                return;

            if (_objectStore.Remove(viewModel))
            {
                OnRegistryChangedChanged(viewModel, StateChange.Removed);
            }
        }

        /// <summary>
        /// Disposes before raising Removed, so handlers receive an already disposed object; nothing
        /// happens if the object was not stored.
        /// </summary>
        public void Destroy(object viewModel)
        {
            if (_objectStore == null)
                return;

            if (_objectStore.Remove(viewModel))
            {
                CheckDispose(viewModel);
                OnRegistryChangedChanged(viewModel, StateChange.Removed);
            }
        }

        public void Destroy<TViewModel>() where TViewModel: class
        {
            if (_objectStore == null)
                return;
            
            // Matches are copied into a list first, because removing from _objectStore while Find
            // enumerates it would throw.
            foreach (TViewModel viewModel in new List<TViewModel>(Find<TViewModel>()))
            {
                if (_objectStore.Remove(viewModel))
                {
                    CheckDispose(viewModel);
                    OnRegistryChangedChanged(viewModel, StateChange.Removed);
                }
            }
        }

        public void Clear()
        {
            if (_objectStore == null)
                return;

            foreach (object viewModel in new List<object>(_objectStore))
            {
                // Skips objects that a handler removed during an earlier Removed event in this
                // loop.
                if (!_objectStore.Contains(viewModel))
                    continue;

                CheckDispose(viewModel);
                OnRegistryChangedChanged(viewModel, StateChange.Removed);
            }
            
            // Objects stay in the set while the events run and are dropped together only at the
            // end.
            _objectStore.Clear();
        }

        /// <summary>
        /// Yields lazily from _objectStore; matching uses a cast, so the interfaces and base
        /// classes of stored objects also match.
        /// </summary>
        private IEnumerable<TViewModel> Find<TViewModel>() where TViewModel : class
        {
            foreach (object viewModel in _objectStore)
            {
                TViewModel typedViewModel = viewModel as TViewModel;

                if (typedViewModel != null)
                {
                    yield return typedViewModel;
                }
            }
        }

        private void CheckDispose(object obj)
        {
            IDisposable idispose = obj as IDisposable;

            if (idispose != null)
            {
                idispose.Dispose();
            }
        }
    }
}
