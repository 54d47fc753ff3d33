/*
 * Maps service interfaces to providers through one shared instance, with every registration,
 * removal and lookup taken under a single lock. A provider is either a ready-made object or a
 * type. For a type registered as non-static, the parameterless constructor is stored and Locate
 * builds a new object on each call. A static type is built on the first Locate and then cached in
 * its entry. The first registration for an interface wins, and Register calls that fail validation
 * or repeat an interface are ignored without error.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture
{
    public class Service
    {
        #region Implementation

        /// <summary>
        /// Describes one registration: the concrete type, a supplied or cached instance, and the
        /// constructor to call on each lookup when instances are not shared.
        /// </summary>
        private class Entry
        {
            public Type ServiceType { get; set; }
            public Object Server { get; set; }
            public ConstructorInfo Constructor { get; set; }
        }

        #endregion


        #region Data members

        /// <summary>
        /// Keyed by the service interface type, so there is at most one provider per interface.
        /// </summary>
        private readonly Dictionary<Type, Entry> _dictServers;

        private static Service s_serviceInstance;

        private readonly object _objLock = new object();

        #endregion


        #region Ctor

        private Service()
        {
            _dictServers = new Dictionary<Type, Entry>();
        }

        #endregion


        #region Properties

        public static Service Locator
        {
            get
            {
                if (s_serviceInstance == null)
                {
                    s_serviceInstance = new Service();
                }
                return s_serviceInstance;
            }
        }

        #endregion


        #region Register methods

        /// <summary>
        /// Stores provider as the shared instance returned by every Locate; nothing happens when
        /// TService is not an interface, provider does not implement it, or the interface is
        /// already registered.
        /// </summary>
        public void Register<TService>(object provider)
        where TService : class, IService
        {

            lock (_objLock)
            {
                Type typeService = typeof(TService);
                Entry objServProxy;

                if (ValidateServer(typeService, provider)
                    && !_dictServers.TryGetValue(typeService, out objServProxy))
                {
                    objServProxy = new Entry();
                    objServProxy.ServiceType = provider.GetType();
                    objServProxy.Server = provider;
                    objServProxy.Constructor = null;

                    _dictServers.Add(typeService, objServProxy);
                }
            }
        }

        public void Register<TService>(Type typeServer)
        where TService : class, IService
        {
            Register<TService>(typeServer, false);
        }

        /// <summary>
        /// With bStatic false, a public or non-public parameterless constructor is looked up now;
        /// if none exists, Constructor stays null and Locate then treats the entry as static.
        /// </summary>
        public void Register<TService>(Type typeServer, bool bStatic)
        where TService : class, IService
        {
            lock (_objLock)
            {
                Type typeService = typeof(TService);
                Entry objServProxy;

                if (ValidateServer(typeService, typeServer)
                    && !_dictServers.TryGetValue(typeService, out objServProxy))
                {
                    objServProxy = new Entry();

                    objServProxy.ServiceType = typeServer;
                    objServProxy.Server = null;

                    if (bStatic)
                    {
                        objServProxy.Constructor = null;
                    }
                    else
                    {
                        objServProxy.Constructor = typeServer.GetConstructor(
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                            null, Type.EmptyTypes, null);
                    }

                    _dictServers.Add(typeService, objServProxy);
                }
            }
        }

        #endregion

        #region Unregister methods

        /// <summary>
        /// Removes the entry whether or not it existed; only an instance held in Server can be
        /// disposed, and only when it implements IDisposable.
        /// </summary>
        public void UnRegister<TService>(bool bDispose)
        where TService : class, IService
        {
            lock (_objLock)
            {
                Type typeService = typeof(TService);
                Entry objServProxy;

                if (_dictServers.TryGetValue(typeService, out objServProxy))
                {
                    var objCache = objServProxy.Server as IDisposable;
                    if (objCache != null)
                    {
                        if (bDispose || objServProxy.Constructor != null)
                            objCache.Dispose();
                    }
                }

                _dictServers.Remove(typeService);
            }
        }

        #endregion


        #region Locate method

        /// <summary>
        /// Returns null when the interface is not registered or the type has no parameterless
        /// constructor. Example: a type registered with bStatic true returns the same object on the
        /// second call as on the first, while with bStatic false each call gets a fresh object.
        /// </summary>
        public TService Locate<TService>()
        where TService : class, IService
        {
            TService service = default(TService);

            lock (_objLock)
            {
                Type typeService = typeof(TService);
                Entry objServProxy;

                if (_dictServers.TryGetValue(typeService, out objServProxy))
                {
                    if (objServProxy.Server != null)
                    {
                        service = (TService)objServProxy.Server;
                    }
                    else if (objServProxy.Constructor != null)
                    {
                        service = (TService)objServProxy.Constructor.Invoke(null);
                    }
                    else
                    {
                        ConstructorInfo ctor = objServProxy.ServiceType.GetConstructor(
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                            null, Type.EmptyTypes, null);
                        if (ctor != null)
                        {
                            objServProxy.Server = ctor.Invoke(null);
                            service = (TService)objServProxy.Server;
                        }
                    }
                }
            }

            return service;
        }

        #endregion

        #region Iterate method

        /// <summary>
        /// Copies matching entries under the lock and yields them after releasing it; because this
        /// is an iterator, the lock is taken only when enumeration starts. Since keys are unique,
        /// at most one item is yielded, and it is null when no instance has been stored yet.
        /// </summary>
        public IEnumerable<TService> Iterate<TService>()
        where TService : class
        {
            List<TService> listServers = new List<TService>();

            lock (_objLock)
            {
                Type typeService = typeof(TService);

                foreach (KeyValuePair<Type, Entry> kvp in _dictServers)
                {
                    if (kvp.Key == typeService)
                    {
                        listServers.Add(kvp.Value.Server as TService);
                    }
                }
            }

            foreach (TService service in listServers)
            {
                yield return service;
            }
        }

        #endregion


        #region Validation method

        /// <summary>
        /// Both overloads require the service type to be an interface that the provider type or
        /// instance implements.
        /// </summary>
        private bool ValidateServer(Type typeService, Type typeProvider)
        {
            return typeService.IsInterface && typeService.IsAssignableFrom(typeProvider);
        }
        private bool ValidateServer(Type typeService, object provider)
        {
            return typeService.IsInterface && typeService.IsInstanceOfType(provider);
        }

        #endregion
    }
}
