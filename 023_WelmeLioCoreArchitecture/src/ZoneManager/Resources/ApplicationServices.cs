/*
 * Keeps application-wide services built by a Unity container and caches every service it resolves,
 * so repeated lookups reuse one object. Registration only describes how to build a type. Locate or
 * TryLocate resolves the service on first request and stores the result in a reference-keyed set
 * guarded by one lock. Models are built through the same container with a caller-supplied
 * ZoneModel but are never cached. InternalDispose tears down the container and then disposes each
 * cached disposable service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Helper;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;

namespace WelmeLio.Core.Architecture.ZoneManager.Resources
{
    public class ApplicationServices
    {
        private readonly object _syncLock = new object();
        private UnityContainer _serviceContainer = null;
        private ITypeLifetimeManager _lifeTimeManager = null;
        /// <summary>
        /// Compared by reference, so two equal but distinct objects are both kept; lookups match
        /// any stored object castable to the requested type.
        /// </summary>
        private HashSet<object> _objectStore = null;

        internal ApplicationServices()
        {
            _serviceContainer = new UnityContainer();
            // Transient means each Resolve builds a new object; the one-per-type behaviour comes
            // from the cache in _objectStore, not from the container.
            _lifeTimeManager = new TransientLifetimeManager();
            _objectStore = new HashSet<object>(ReferenceComparer<object>.Default);
        }

        internal void InternalDispose()
        {
            IList<IDisposable> colServiceList = null;

            if (_serviceContainer != null)
            {
                _serviceContainer.Dispose();
                _serviceContainer = null;
                _lifeTimeManager = null;
            }

            lock (_syncLock)
            {
                if (_objectStore != null)
                {
                    // The list is built inside the lock because Iterate reads _objectStore lazily;
                    // the Dispose calls then run after the lock is released.
                    colServiceList = Iterate<IDisposable>().ToList();
                    _objectStore = null;
                }
            }

            if (colServiceList != null)
            {
                foreach (IDisposable obj in (IEnumerable<IDisposable>)colServiceList)
                {
                    CheckDispose(obj);
                }
            }
        }

        /// <summary>
        /// The container hands back this exact instance on resolve, so the first Locate stores it
        /// in the cache.
        /// </summary>
        public void RegisterService<TService, TInstance>(TInstance provider) where TService: class, IService where TInstance: TService
        {
            _serviceContainer.RegisterInstance<TService>(provider);
        }

        public void RegisterService<TService, TInstance>(bool activate = false) where TService: class, IService where TInstance: TService
        {
            _serviceContainer.RegisterType<TService, TInstance>(_lifeTimeManager);

            if (activate)
            {
                // Forces creation and caching now instead of on first request.
                this.Locate<TService>();
            }
        }

        public void RegisterModel<TModel>()
        {
            // Picks the constructor taking one ZoneModel; CreateModel supplies the actual
            // ZoneModel on each call.
            _serviceContainer.RegisterType<TModel>(_lifeTimeManager, new InjectionConstructor(typeof (ZoneModel)));
        }

        internal TModel CreateModel<TModel>(ZoneModel zoneModel)
        {
            if (_serviceContainer == null)
                return default(TModel);

            return _serviceContainer.Resolve<TModel>(new DependencyOverride<ZoneModel>(zoneModel));
        }

        /// <summary>
        /// A cached object of any type assignable to TService wins: if one object implementing IA
        /// and IB was cached by Locate&lt;IA&gt;, Locate&lt;IB&gt; returns it without resolving.
        /// Returns null once the container is disposed.
        /// </summary>
        public TService Locate<TService>() where TService: class, IService
        {
             if (_serviceContainer == null)
                return default(TService);

            TService objService;

            lock (_syncLock)
            {
                objService = Iterate<TService>().FirstOrDefault();

                if (objService == null)
                {
                    objService = _serviceContainer.Resolve<TService>();
                    _objectStore.Add(objService);
                }
            }

            return objService;
        }

        public TService TryLocate<TService>() where TService: class, IService
        {

            if (_serviceContainer == null)
                return default(TService);

            TService objService;

            lock (_syncLock)
            {
                objService = Iterate<TService>().FirstOrDefault();

                if (objService == null)
                {
                    // Unlike Locate, an unregistered type yields null here instead of a Resolve
                    // attempt; the early return also leaves the lock.
                    if (_serviceContainer.IsRegistered<TService>() == false)
                        return default(TService);

                    objService = _serviceContainer.Resolve<TService>();
                    _objectStore.Add(objService);
                }
            }

            return objService;
        }

        /// <summary>
        /// Drops every cached object assignable to TService, then disposes the disposable ones
        /// outside the lock; the container registration stays, so a later Locate builds a fresh
        /// instance.
        /// </summary>
        public void Remove<TService>() where TService: class
        {
            HashSet<TService> colObject;

            lock (_syncLock)
            {
                colObject = new HashSet<TService>(Iterate<TService>());

                foreach (TService obj in colObject)
                {
                    _objectStore.Remove(obj);
                }
            }

            foreach (TService obj in colObject)
            {
                CheckDispose(obj);
            }
        }

        public TService FindFirst<TService>() where TService: class
        {
            TService objService;

            lock (_syncLock)
            {
                objService = Iterate<TService>().FirstOrDefault();
            }

            return objService;
        }

        public IList<TService> FetchTypes<TService>() where TService: class
        {
            IList<TService> colObject;

            lock (_syncLock)
            {
                colObject = Iterate<TService>().ToList();
            }

            return colObject;
        }

        private IEnumerable<TService> Iterate<TService>() where TService: class
        {
            foreach (object obj in _objectStore)
            {
                TService service = obj as TService;

                if (service != null)
                {
                    yield return service;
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
