/*
 * Keeps a lock-guarded table from a type to a TValue, replacing values on add and returning a
 * caller-supplied fallback on lookup. Keys match exactly, so a value registered for a base type or
 * interface is not found for a derived type.
 */
using WelmeLio.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace WelmeLio.Core.MVVM.Mapper
{
    public class TypeToValueMapper<TValue>
    {
        readonly Dictionary<Type, TValue> _dictMap;
        readonly object _syncLock = new object();

        public TypeToValueMapper()
        {
            _dictMap = new Dictionary<Type, TValue>();
        }

        #region Add

        public void Add<TService>(TValue tValue)
        {
            lock (_syncLock)
            {
                Type typeService = typeof(TService);
                // Indexer assignment replaces any earlier value for the same type instead of
                // throwing.
                _dictMap[typeService] = tValue;
            }
        }

        public void Add(Type typeService, TValue tValue)
        {
            lock(_syncLock)
            {
                _dictMap[typeService] = tValue;
            }
        }
        #endregion

        #region Remove

        public void Remove<TService>()
        {
            Remove(typeof(TService));
        }

        public void Remove(Type typeService)
        {
            lock (_syncLock)
            {
                _dictMap.Remove(typeService);
            }
        }

        #endregion

        #region Resolve

        public TValue Resolve<TService>(TValue tDefault = default(TValue))
        {
            return Resolve(typeof(TService), tDefault);
        }

        public TValue Resolve(object objService, TValue tDefault = default(TValue))
        {
            // A null object has no type to look up, so the fallback is returned before GetType
            // would be called.
            if (objService == null)
            {
                return tDefault;
            }

            return Resolve(objService.GetType(), tDefault);
        }

        public TValue Resolve(Type typeService, TValue tDefault = default(TValue))
        {
            lock (_syncLock)
            {
                TValue tValue;
                if (_dictMap.TryGetValue(typeService, out tValue))
                {
                    return tValue;
                }
            }           

            // Reached when the type is not registered; tDefault is default(TValue) unless given,
            // for example null for reference types.
            return tDefault;
        }

        #endregion

    }
}
