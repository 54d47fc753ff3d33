/*
 * Maps a service type to a cached instance factory and an optional update callback, so Create can
 * build a new object and fill it from a source object. Registration stores one Entry per service
 * type under a lock. The first registration for a type is kept, and later calls with the same
 * service type are ignored. Create(object) runs the factory and then the callback with the source
 * and the new object, while Create(Type) runs the factory only.
 */
using WelmeLio.Core.Common;
using WelmeLio.Core.Events;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace WelmeLio.Core.MVVM.Mapper
{
    public class TypeToObjectMapper
    {
        /// <summary>
        /// Per-service record holding the target type, the factory obtained from
        /// DynamicCalls.GetInstanceCreator, and the untyped update callback.
        /// </summary>
        class Entry
        {
            public Type MappedType { get; set; }
            public FastCreateInstanceHandler Constructor { get; set; }
            public Action<object, object> ActionUpdate { get; set; }
        }

        readonly Dictionary<Type, Entry> _dictMap;
        readonly object _syncLock = new object();

        public TypeToObjectMapper()
        {
            _dictMap = new Dictionary<Type, Entry>();
        }

        public void Register<TService, TInstance>()
        {
            Register<TService, TInstance>(null);
        }

        public void Register<TService, TInstance>(Action<TService, TInstance> actionUpdate)
        {
            lock (_syncLock)
            {
                Entry entry;
                Type typeServiceView = typeof(TService);
                Type typeInstanceView = typeof(TInstance);

                // TryGetValue guards Add, which would throw on a duplicate key; unlike
                // TypeToConstructorMapper, an existing mapping is never replaced.
                if (!_dictMap.TryGetValue(typeServiceView, out entry))
                {
                    // The typed callback is wrapped in an object-based lambda that casts back to
                    // TService and TInstance, so one Entry shape serves every registration.
                    entry = new Entry()
                    {
                        MappedType = typeInstanceView,
                        Constructor = DynamicCalls.GetInstanceCreator(typeInstanceView),
                        ActionUpdate = actionUpdate == null ? null : ((f, t) => actionUpdate((TService)f, (TInstance)t)),
                    };

                    _dictMap.Add(typeServiceView, entry);
                }
            }
        }

        public void Register(Type typeService, Type typeInstance)
        {
            lock (_syncLock)
            {
                Entry entry;

                if (!_dictMap.TryGetValue(typeService, out entry))
                {
                    entry = new Entry()
                    {
                        MappedType = typeInstance,
                        Constructor = DynamicCalls.GetInstanceCreator(typeInstance),
                        ActionUpdate = null,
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

        public object Create(object objService)
        {
            lock (_syncLock)
            {
                Entry entry;
                // The key is the runtime type of objService, which must not be null.
                if (_dictMap.TryGetValue(objService.GetType(), out entry))
                {
                    if (entry.Constructor != null)
                    {
                        object tModelView = entry.Constructor();

                        if (entry.ActionUpdate != null)
                        {
                            // The callback runs after construction and while the lock is still
                            // held, receiving the source object first and the new instance second.
                            entry.ActionUpdate(objService, tModelView);
                        }

                        return tModelView;
                    }
                }
            }

            return null;
        }

        public TInstance Create<TService, TInstance>()
        {
            return (TInstance)Create(typeof(TService));
        }

        public object Create(Type typeService)
        {
            lock(_syncLock)
            {
                Entry entry;
                if (_dictMap.TryGetValue(typeService, out entry))
                {
                    if (entry.Constructor != null)
                    {
                        // Without a source object there is nothing to copy from, so ActionUpdate
                        // is not called on this path.
                        return entry.Constructor();
                    }
                }
            }

            return null;
        }

        #endregion

    }
}
