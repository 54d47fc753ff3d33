/*
 * Maps a service type to an implementation type and builds instances of that implementation
 * through reflection. Register and UnRegister edit one dictionary under a lock. Every Create
 * overload funnels into either the parameterless Create(Type) or Create(Type, object[]). Both look
 * up the mapping and invoke a matching public constructor, and they return null rather than
 * throwing when the type is unregistered or no constructor matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelmeLio.Core.MVVM.Mapper
{
    public class TypeToConstructorMapper
    {
        readonly Dictionary<Type, Type> _dictMap;
        readonly object _syncLock = new object();

        public TypeToConstructorMapper()
        {
            _dictMap = new Dictionary<Type, Type>();
        }

        public void Register<TService, TInstance>()
        {
            Register(typeof(TService), typeof(TInstance));
        }

        public void Register(Type typeService, Type typeInstance)
        {
            lock (_syncLock)
            {
                // The indexer overwrites, so the last registration for a service type wins.
                _dictMap[typeService] = typeInstance;
            }
        }

        public void UnRegister<TService>()
        {
            UnRegister(typeof(TService));
        }

        public void UnRegister(Type typeService)
        {
            lock (_syncLock)
            {
                _dictMap.Remove(typeService);
            }
        }

        #region Create

        public TInstance Create<TService, TInstance>(TService tService)
        {
            return (TInstance)Create(tService);
        }

        /// <summary>
        /// Looks up the runtime type of objService, not its declared type, so a derived instance
        /// needs its own registration; objService must not be null because GetType is called on it.
        /// </summary>
        public object Create(object objService)
        {
            return Create(objService.GetType());
        }

        public TInstance Create<TService, TInstance>()
        {
            return (TInstance)Create(typeof(TService));
        }

        public object Create(Type typeService)
        {
            lock (_syncLock)
            {
                Type tInstance;
                if (_dictMap.TryGetValue(typeService, out tInstance))
                {
                    // Only a public parameterless constructor qualifies, and the lock stays held
                    // while it runs, so other threads wait for construction to finish.
                    ConstructorInfo ctor = tInstance.GetConstructor(Type.EmptyTypes);

                    if (ctor != null)
                    {
                        return ctor.Invoke(null);
                    }
                }
            }

            return null;
        }

        public TInstance Create<TService, TInstance>(TService tService, params object[] objParams)
        {
            return (TInstance)Create(tService, objParams);
        }

        public object Create(object objService, object[] objParams)
        {
            return Create(objService.GetType(), objParams);
        }

        public TInstance Create<TService, TInstance>(object[] objParams)
        {
            return (TInstance)Create(typeof(TService), objParams);
        }

        public object Create(Type typeService, object[] objParams)
        {
            lock (_syncLock)
            {
                Type tInstance;
                if (_dictMap.TryGetValue(typeService, out tInstance))
                {
                    // The constructor is chosen by the runtime types of the arguments; for
                    // example, arguments ("a", 5) look for a (string, int) constructor.
                    Type[] rgtypeParams = objParams.Select(obj => obj?.GetType()).ToArray();
                    ConstructorInfo ctor = tInstance.GetConstructor(rgtypeParams);

                    if (ctor != null)
                    {
                        // Exceptions thrown inside the constructor surface wrapped in
                        // TargetInvocationException.
                        return ctor.Invoke(objParams);
                    }
                }
            }

            return null;
        } 

        #endregion
    }
}
