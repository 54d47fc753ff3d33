using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Accessor
    {
    /// <summary>
    /// Provides a thread safe TypeMeta cacheable provider 
    /// </summary>
    public class TypeMetaCache
        {
        #region Private Members and Constructor
        private readonly object _syncLock = new object();
        private readonly Dictionary<Type, TypeMeta> _dictMetas = new Dictionary<Type, TypeMeta>();

        public TypeMetaCache()
            {
            }
        #endregion // Constructor

        #region Public Members
        /// <summary>
        /// Same as GetMeta, so it creates the entry on a miss.
        /// </summary>
        public TypeMeta this[Type typObject]
            { get { return GetMeta(typObject); } }

        /// <summary>
        /// Retrieve and typemeta object for the supplied type.
        /// It will be create if it doesn't already exist.
        /// </summary>
        public TypeMeta GetMeta(Type typObject)
            {
            TypeMeta typeMeta = null;

            // The whole lookup and create step runs under one lock, so two threads can never build
            // or add separate entries for the same type. A null type throws from the dictionary.
            lock (_syncLock)
                {
                bool bFound = _dictMetas.TryGetValue(typObject, out typeMeta);
                if (bFound == false)
                    {
                    typeMeta = new TypeMeta(typObject);
                    _dictMetas.Add(typObject, typeMeta);
                    }
                }
            return typeMeta;
            }

        /// <summary>
        /// Check if meta has already been creaded
        /// </summary>
        public bool HasMeta(Type typObject)
            {
            lock (_syncLock)
                {
                return _dictMetas.ContainsKey(typObject);
                }
            }

        /// <summary>
        /// Clear the cache
        /// </summary>
        public void Clear()
            {
            lock (_syncLock)
                {
                // TypeMeta objects handed out earlier remain valid. Only later lookups rebuild
                // them.
                _dictMetas.Clear();
                }
            }
        #endregion // Public Members
        }
    }
