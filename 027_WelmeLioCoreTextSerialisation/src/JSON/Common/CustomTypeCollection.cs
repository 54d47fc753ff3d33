/*
 * Keeps a registry that maps a Type to a pair of delegates: one writes a value through an
 * IJSONWriter and the other reads one back from an IJSONIterator. Registering, removing, looking
 * up and clearing all take the same lock around one dictionary. Write and Read fetch the entry
 * under that lock, then call its delegate after releasing it, so a delegate may itself use the
 * collection without waiting on the lock.
 */
using WelmeLio.Core.Text.Serialisation.JSON.Interface;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.JSON.Common
{
    public class CustomTypeCollection
    {
        /// <summary>
        /// Holds the two delegates registered for one type; it only forwards calls to them and
        /// keeps no other state.
        /// </summary>
        private class _Entry
        {
            private readonly Action<IJSONWriter, object> _actWriteValue;
            private readonly Func<IJSONIterator, object> _actReadValue;

            public _Entry(Action<IJSONWriter, Object> actWriteValue, Func<IJSONIterator, object> actReadValue)
            {
                _actWriteValue = actWriteValue;
                _actReadValue = actReadValue;
            }

            public void WriteEntry(IJSONWriter writer, object objWrite)
            {
                _actWriteValue(writer, objWrite);
            }

            public object ReadEntry(IJSONIterator iterator)
            {
                return _actReadValue(iterator);
            }
        }

        /// <summary>
        /// Keeps the first registration: when the type is already present, nothing changes and
        /// false is returned, so replacing a pair needs Remove first.
        /// </summary>
        public bool Add(Type typObject, Action<IJSONWriter, Object> actWriteValue, Func<IJSONIterator, object> actReadValue)
        {
            lock (_syncLock)
            {
                _Entry entry = null;
                if(_dictCustom.TryGetValue(typObject, out entry) == false)
                {
                    entry = new _Entry(actWriteValue, actReadValue);
                    _dictCustom.Add(typObject, entry);
                    return true;
                }
            }

            return false;
        }

        public bool Remove(Type typObject)
        {
            lock (_syncLock)
            {
                return _dictCustom.Remove(typObject);
            }
        }

        public bool HasType(Type typObject)
        {
            lock(_syncLock)
            {
                return _dictCustom.ContainsKey(typObject);
            }
        }

        /// <summary>
        /// Returns false and writes nothing when the type has no entry. Once fetched, the entry
        /// stays usable after the lock is released even if Remove or Clear run meanwhile, because
        /// the local reference still holds it.
        /// </summary>
        public bool Write(Type typObject, IJSONWriter writer, object objValue)
        {
            _Entry entry;
            lock (_syncLock)
            {
                if (_dictCustom.TryGetValue(typObject, out entry) == false)
                    return false;
            }

            entry.WriteEntry(writer, objValue);
            return true;
        }

        /// <summary>
        /// On a miss, objValue is null and false is returned; otherwise the reader delegate's
        /// result is passed back as is, and that result may itself be null.
        /// </summary>
        public bool Read(Type typObject, IJSONIterator iterator, out object objValue)
        {
            _Entry entry;

            lock (_syncLock)
            {
                if (_dictCustom.TryGetValue(typObject, out entry) == false)
                {
                    objValue = null;
                    return false;
                }
            }

            objValue = entry.ReadEntry(iterator);
            return true;
        }

        public void Clear()
        {
            lock (_syncLock)
            {
                _dictCustom.Clear();
            }
        }

        private readonly object _syncLock = new object();
        private readonly Dictionary<Type, _Entry> _dictCustom = new Dictionary<Type, _Entry>();
    }
}
