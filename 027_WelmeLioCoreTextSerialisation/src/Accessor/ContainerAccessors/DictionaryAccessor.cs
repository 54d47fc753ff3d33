using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;
using WelmeLio.Core.Text.Serialisation.Shared;

namespace WelmeLio.Core.Text.Serialisation.Accessor.ContainerAccessors
    {
    /// <summary>
    /// An accessora ble to work with any object that supports IEnumerable and has
    /// a supporting 'Add(Item)' method and 'int Count' property.
    /// </summary>
    public class DictionaryAccessor : ContainerAccessor, IContainerAccessorDictionary
        {
        #region Private Members and Constructor
        // Because it is a key value pair, we need to be able to assess both the
        // KeyType and ItemType.  Managed with additional TypeMeta object
        private TypeMeta _typeMetaKey;

        // The constructor required to build this complex object
        internal DictionaryAccessor(ObjectAccessorCache objectAccessorCache, Type typeList)
            : base(objectAccessorCache, typeList)
            {
            }
        #endregion // Private Members and Constructor
        
        #region IContainerAccessorDictionary Members
        public TypeMeta KeyType
            { get { return _typeMetaKey; } }
        #endregion // IContainerAccessorDictionary Members

        #region Overloaded Members
        /// <summary>
        /// Each item is yielded as a boxed DictionaryEntry. Anything that is not an IDictionary
        /// yields an empty sequence, not null.
        /// </summary>
        public override IEnumerable<object> FetchItems(object objContainer)
            {
            IDictionary dictionary = objContainer as IDictionary;
            if (dictionary != null)
                {
                foreach (DictionaryEntry pair in dictionary)
                    {
                    yield return pair;
                    }
                }
            }

        public object Item(object objContainer, object objKey)
            { return ItemCaller(objContainer, objKey); }

        /// <summary>
        /// Anything that is not a DictionaryEntry is silently ignored.
        /// </summary>
        public override void Add(object objContainer, object objKeyValuePair)
            {
            if (objKeyValuePair is DictionaryEntry)
                {
                Add(objContainer, (DictionaryEntry)objKeyValuePair);
                }
            }

        public void Add(object objContainer, DictionaryEntry dictionaryEntry)
            {
            // Entries with a null key are dropped rather than passed to Add, since dictionaries
            // generally reject null keys.
            if (dictionaryEntry.Key == null)
                {
                return;
                }
            AddCaller(objContainer, dictionaryEntry.Key, dictionaryEntry.Value);
            }

        public void Add(object objContainer, object objKey, object objValue)
            {
            if (objKey == null)
                {
                return;
                }
            AddCaller(objContainer, objKey, objValue);
            }

        protected override int NumberAddParameters
            { get { return 2; } }

        /// <summary>
        /// Checks that the first parameter matches generic argument 0, the key. The base class then
        /// checks parameter 1 against argument 1, the value. The key is recorded only when both
        /// checks pass.
        /// </summary>
        protected override TypeMeta ProcessAddParameters(ParameterInfo[] aParamInfos)
            {
            TypeMeta result = null;
            int iOffset = 0;

            // Verify the generic type information
            bool bConfirmedGeneric = true;
            ParameterInfo paraminfo0 = aParamInfos[iOffset];
            if (this.ListType.IsGeneric)
                {
                // Verify method is generic
                bConfirmedGeneric = (this.ListType.GetGenericType(iOffset) == paraminfo0.ParameterType);
                }

            if (bConfirmedGeneric)
                {
                result = base.ProcessAddParameters(aParamInfos);    // pass 2nd parameter
                if (result != null)
                    {
                    _typeMetaKey = Cache.MetaCache[paraminfo0.ParameterType];
                    }
                }
            return result;
            }
        #endregion // Overloaded Members
        }
    }
