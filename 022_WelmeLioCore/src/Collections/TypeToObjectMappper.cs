/*
 * Provides three lock-guarded registries keyed by exact Type. TypeToConstructorMappper maps a
 * service type to an implementation type and builds it by reflection, matching public constructors
 * to the given arguments. TypeToValueMappper maps a type to a stored value with a fallback
 * default. TypeToObjectMappper maps a service type to a creator delegate plus an optional action
 * that copies from a source object into the new instance. Lookups use the dictionary key only, so
 * a registration for a base type or interface is not found for a derived runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelmeLio.Core.Common;

namespace WelmeLio.Core.Collections
{
    public class TypeToConstructorMappper
    {
        /// <summary>
        /// Maps a service type to an implementation type, holding one entry per service type.
        /// </summary>
        private readonly Dictionary<Type, Type> _dictMap;

        private readonly object _objLock = new object();

        public TypeToConstructorMappper()
        {
            _dictMap = new Dictionary<Type, Type>();
        }

        public void Register<TService, TInstance>()
        {
            Register(typeof(TService), typeof(TInstance));
        }

        /// <summary>
        /// Indexer assignment means a later registration for the same service type replaces the
        /// earlier one.
        /// </summary>
        public void Register(Type typeService, Type typeInstance)
        {
            lock (_objLock)
            {
                // We may allow override

                _dictMap[typeService] = typeInstance;
            }
        }

        public void UnRegister<TService>()
        {
            UnRegister(typeof(TService));
        }

        public void UnRegister(Type typeService)
        {
            lock (_objLock)
            {
                _dictMap.Remove(typeService);
            }
        }

        public TInstance Create<TService, TInstance>(TService tService)
        {
            return (TInstance)Create(tService);
        }

        /// <summary>
        /// Keys on the argument's runtime type rather than TService; a null argument throws at
        /// GetType.
        /// </summary>
        public object Create(object objService)
        {
            return Create(objService.GetType());
        }

        public TInstance Create<TService, TInstance>()
        {
            return (TInstance)Create(typeof(TService));
        }

        /// <summary>
        /// Only a public parameterless constructor qualifies. An unregistered type, or an
        /// implementation without such a constructor, gives null, which the generic wrappers pass
        /// on through their cast.
        /// </summary>
        public object Create(Type typeService)
        {
            lock (_objLock)
            {
                if (_dictMap.TryGetValue(typeService, out var typeInstance))
                {
                    var constructor = typeInstance.GetConstructor(Type.EmptyTypes);

                    if (constructor != null)
                    {
                        // The constructor runs while the lock is held, so other threads wait. A
                        // nested Create from the same thread still proceeds because lock is
                        // reentrant.
                        return constructor.Invoke(null);
                    }
                }
            }

            return null;
        }

        public TInstance Create<TService, TInstance>(TService tService, object[] objParams)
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

        /// <summary>
        /// Returns null when the service type is unregistered or no public constructor fits the
        /// arguments.
        /// </summary>
        public object Create(Type typeService, object[] objParams)
        {
            lock (_objLock)
            {
                if (_dictMap.TryGetValue(typeService, out var typeInstance))
                {
                    // The constructor is chosen by the runtime types of the arguments; a null
                    // argument matches any parameter that accepts null.
                    var arrTypes = objParams.Select(obj => obj?.GetType()).ToArray();

                    // A null argument has no Type to pass to GetConstructor, so any null switches
                    // to the manual search.
                    var constructor = arrTypes.Contains(null)
                        ? FindConstructor(typeInstance, objParams)
                        : typeInstance.GetConstructor(arrTypes);

                    if (constructor != null)
                    {
                        return constructor.Invoke(objParams);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the first public constructor, in the order GetConstructors returns, whose
        /// parameter count equals the argument count and whose every parameter accepts its
        /// argument. A null fits a reference type or a Nullable&lt;T&gt;; any other value must be
        /// an instance of the parameter type. For example, ("x", null) fits (string, int?) but not
        /// (string, int).
        /// </summary>
        private static ConstructorInfo FindConstructor(Type typeInstance, object[] objParams)
        {
            return typeInstance.GetConstructors().FirstOrDefault(c =>
            {
                var arrParams = c.GetParameters();

                return arrParams.Length == objParams.Length && arrParams.Select((p, i) => objParams[i] == null
                    ? !p.ParameterType.IsValueType || Nullable.GetUnderlyingType(p.ParameterType) != null
                    : p.ParameterType.IsInstanceOfType(objParams[i])).All(b => b);
            });
        }
    }

    public class TypeToValueMappper<TValue>
    {
        /// <summary>
        /// Maps a type to its value; Add overwrites any existing entry for the same type.
        /// </summary>
        private readonly Dictionary<Type, TValue> _dictMap;

        private readonly object _objLock = new object();

        public TypeToValueMappper()
        {
            _dictMap = new Dictionary<Type, TValue>();
        }

        public void Add<TService>(TValue tValue)
        {
            lock (_objLock)
            {
                var typeService = typeof(TService);

                // We may allow override

                _dictMap[typeService] = tValue;
            }
        }

        public void Add(Type typeService, TValue tValue)
        {
            lock (_objLock)
            {
                // We may allow override

                _dictMap[typeService] = tValue;
            }
        }

        public void Remove<TService>()
        {
            Remove(typeof(TService));
        }

        public void Remove(Type typeService)
        {
            lock (_objLock)
            {
                _dictMap.Remove(typeService);
            }
        }

        public TValue Resolve<TService>(TValue tDefault = default(TValue))
        {
            return Resolve(typeof(TService), tDefault);
        }

        /// <summary>
        /// A null service returns the default without any lookup; otherwise the key is the object's
        /// runtime type.
        /// </summary>
        public TValue Resolve(object objService, TValue tDefault = default(TValue))
        {
            if (objService == null)
            {
                return tDefault;
            }

            return Resolve(objService.GetType(), tDefault);
        }

        /// <summary>
        /// Returns the stored value even when it equals default; tDefault is returned only when the
        /// type has no entry.
        /// </summary>
        public TValue Resolve(Type typeService, TValue tDefault = default(TValue))
        {
            lock (_objLock)
            {
                if (_dictMap.TryGetValue(typeService, out var tValue))
                {
                    return tValue;
                }
            }

            return tDefault;
        }
    }

    public class TypeToObjectMappper
    {
        /// <summary>
        /// Unlike the other two mappers, registration here keeps the first entry, and later
        /// Register calls for the same service type are ignored.
        /// </summary>
        private readonly Dictionary<Type, Entry> _dictMap;

        private readonly object _objLock = new object();

        public TypeToObjectMappper()
        {
            _dictMap = new Dictionary<Type, Entry>();
        }

        public void Register<TService, TInstance>()
        {
            Register<TService, TInstance>(null);
        }

        /// <summary>
        /// The stored action always wraps actionUpdate, casting the source to TService and the new
        /// object to TInstance. A null actionUpdate makes the wrapper do nothing.
        /// </summary>
        public void Register<TService, TInstance>(Action<TService, TInstance> actionUpdate)
        {
            lock (_objLock)
            {
                if (!_dictMap.TryGetValue(typeof(TService), out var entry))
                {
                    var typeInstance = typeof(TInstance);

                    entry = new Entry
                    {
                        MappedType = typeInstance,

                        Constructor = DynamicCalls.GetInstanceCreator(typeInstance),

                        ActionUpdate = (from, to) => actionUpdate?.Invoke((TService) from, (TInstance) to)
                    };

                    _dictMap.Add(typeof(TService), entry);
                }
            }
        }

        /// <summary>
        /// Registers with a null update action, so Create(object) only constructs; the same
        /// first-registration-wins rule applies.
        /// </summary>
        public void Register(Type typeService, Type typeInstance)
        {
            lock (_objLock)
            {
                if (!_dictMap.TryGetValue(typeService, out var entry))
                {
                    entry = new Entry
                    {
                        MappedType = typeInstance,

                        Constructor = DynamicCalls.GetInstanceCreator(typeInstance),

                        ActionUpdate = null
                    };

                    _dictMap.Add(typeService, entry);
                }
            }
        }

        public void UnRegister<TService>()
        {
            UnRegister(typeof(TService));
        }

        public void UnRegister(Type typeService)
        {
            lock (_objLock)
            {
                _dictMap.Remove(typeService);
            }
        }

        public TInstance Create<TService, TInstance>(TService tService)
        {
            return (TInstance)Create(tService);
        }

        /// <summary>
        /// Builds a new instance through the stored creator, then passes the source object and the
        /// new one to the update action before returning. The key is objService's runtime type, and
        /// a null objService throws.
        /// </summary>
        public object Create(object objService)
        {
            lock (_objLock)
            {
                if (_dictMap.TryGetValue(objService.GetType(), out var entry))
                {
                    if (entry.Constructor != null)
                    {
                        var objResult = entry.Constructor();

                        entry.ActionUpdate?.Invoke(objService, objResult);

                        return objResult;
                    }
                }
            }

            return null;
        }

        public TInstance Create<TService, TInstance>()
        {
            return (TInstance)Create(typeof(TService));
        }

        /// <summary>
        /// Constructs without running the update action, since there is no source object to copy
        /// from.
        /// </summary>
        public object Create(Type typeService)
        {
            lock (_objLock)
            {
                if (_dictMap.TryGetValue(typeService, out var entry))
                {
                    if (entry.Constructor != null)
                    {
                        return entry.Constructor();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Holds the data for one registration: the target type, a creator delegate called with no
        /// arguments, and the optional source-to-new-instance action.
        /// </summary>
        private class Entry
        {
            public Type MappedType { get; set; }

            public FastCreateInstanceHandler Constructor { get; set; }

            public Action<object, object> ActionUpdate { get; set; }
        }
    }
}
