using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Extras;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;

namespace WelmeLio.Core.Architecture.EntityRelationship.Resources
{
    /// <summary>
    /// Represents a set of services active within a given application instance.
    /// </summary>
    public class ApplicationServices
    {
        private readonly object _syncLock = new object();
        private UnityContainer _serviceContainer;
        private ITypeLifetimeManager _lifeTimeManager;
        private HashSet<Object> _objectStore;

        /// <summary>
        /// Create a new instance of the class.
        /// </summary>
        internal ApplicationServices()
        {
            _serviceContainer = new UnityContainer();
            _lifeTimeManager = new TransientLifetimeManager();
            // The store uses reference equality, so instances that compare equal by value are
            // still kept separately.
            _objectStore = new HashSet<Object>(ReferenceComparer<Object>.Default);
        }

        /// <summary>
        /// Clean up provider instances and this datastack when ApplicationInstance closes.
        /// </summary>
        internal void InternalDispose()
        {
            IList<IDisposable> lstDisposers = null;

            // Obliterate container here
            if (_serviceContainer is not null)
            {
                // The container is disposed outside the lock, so a Locate running at the same time
                // can still reach it.
                _serviceContainer.Dispose();
                _serviceContainer = null;
                _lifeTimeManager = null;
            }

            lock (_syncLock)
            {
                if (_objectStore != null)
                {
                    // The disposables are copied under the lock and disposed outside it, so a
                    // Dispose that calls back into this registry cannot deadlock.
                    lstDisposers = Iterate<IDisposable>().ToList();
                    _objectStore = null;
                }
            }

            if (lstDisposers is not null)
            {
                foreach (IDisposable dsTest in lstDisposers)
                {
                    CheckDispose(dsTest);
                }
            }
        }

        /// <summary>
        /// Registers an existing instance with presence in the application domain of the specified type.
        /// </summary>
        public void RegisterService<TService, TInstance>(TInstance provider) where TService : class, IService where TInstance : TService
        {
            // The instance goes into the container only, not the local store, and it is added
            // there on the first Locate.
            _serviceContainer.RegisterInstance<TService>(provider);
        }

        /// <summary>
        /// Registers an new transient instance to the application domain.
        /// </summary>
        public void RegisterService<TService, TInstance>(bool activate = false) where TService : class, IService where TInstance : TService
        {
            // Registration uses a transient lifetime, so the container builds a new object on each
            // Resolve. Locate keeps the object it first builds, which makes it act as a single
            // instance per registry.
            _serviceContainer.RegisterType<TService, TInstance>(_lifeTimeManager);
            if(activate) 
                Locate<TService>();
        }

        /// <summary>
        /// Locates the first object that matches the type from application domain or creates a new one and
        /// applies it to the local application instance hashset. Returns default if the services have been disposed.
        /// </summary>
        public TService Locate<TService>() where TService : class, IService
        {
            if (_serviceContainer is null)
                return default(TService);

            TService result;

            lock (_syncLock)
            {
                // Any stored object assignable to TService is returned, including one that was
                // built for another registration.
                result = Iterate<TService>().FirstOrDefault();
                
                if (result == null)
                {
                    // Resolve throws if the type cannot be built, unlike TryLocate, which first
                    // checks the registration.
                    result = _serviceContainer.Resolve<TService>();
                    // After InternalDispose, _objectStore is null but the container check above
                    // has already returned, so this line is reached only while the registry is
                    // live.
                    _objectStore.Add(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Locates the first object that matches the type from application domain or creates a new one and
        /// applies it to the local application instance hashset. Returns default if nothing matches and it cannot resolve.
        /// </summary>
        public TService TryLocate<TService>() where TService : class, IService
        {
            if (_serviceContainer is null)
                return default(TService);

            TService result;

            lock (_syncLock)
            {
                result = Iterate<TService>().FirstOrDefault();
                
                if (result == null)
                {
                    if (!_serviceContainer.IsRegistered<TService>())
                        return default(TService);
                                            
                    result = _serviceContainer.Resolve<TService>();
                    _objectStore.Add(result);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes an instance from the application instance, and executes its dispose method if found.
        /// </summary>
        public void Remove<TService>() where TService : class 
        {
            HashSet<TService> lstRemove;

            lock (_syncLock)
            {
                // A snapshot is taken because the store cannot be modified while it is being
                // enumerated.
                lstRemove = new HashSet<TService>(Iterate<TService>());
                foreach (TService objRemove in lstRemove)
                    _objectStore.Remove(objRemove);
            }

            // Instances are disposed after the lock is released, so their Dispose code runs
            // without holding it.
            foreach (TService objRemove in lstRemove)
                CheckDispose(objRemove);
        }

        /// <summary>
        /// Fetches the first instance matching the type from the local register.
        /// </summary>
        public TService FindFirst<TService>() where TService : class
        {
            TService result;

            lock (_syncLock)
            {
                result = Iterate<TService>().FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Fetches a list of all instances matching the type from the local register.
        /// </summary>
        public IList<TService> FetchTypes<TService>() where TService : class
        {
            IList<TService> lstResult;

            lock (_syncLock)
            {
                lstResult = Iterate<TService>().ToList();
            }

            return lstResult;
        }

        /// <summary>
        /// Iterate through local register returning all objects matching the matching type specified.
        /// </summary>
        private IEnumerable<TService> Iterate<TService>() where TService : class 
        {
            // This iterator reads the store lazily, so callers must enumerate it fully while
            // holding _syncLock.
            foreach (object objCurrent in _objectStore)
            {
                TService objType = objCurrent as TService;
                if (objType != null)
                    yield return objType;
            }
        }

        /// <summary>
        /// Checks if a given object i disposable and processes it if it is.
        /// </summary>
        private void CheckDispose(object obj)
        {
            IDisposable dsTest = obj as IDisposable;
            if (dsTest != null)
                dsTest.Dispose();
        }
    }
}
