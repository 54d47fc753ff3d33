/*
 * Holds fact values in two levels, the object's ID first and then the fact's ID. Each store owns
 * one FactCollection whose facts point back to it, and every read or write rejects a fact from
 * another store with ArgumentException. An object with nothing set has no entry at all, and reads
 * then fall back to the fact's Default.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched
{
    public class FactStore
    {
        private readonly FactCollection _factCollection;
        private readonly Dictionary<ulong, Dictionary<uint, object>> _dictFacts = new Dictionary<ulong, Dictionary<uint, object>>();

        public FactStore()
        {
            _factCollection = new FactCollection(this);
        }

        public FactCollection Facts
        {
            get { return _factCollection; }
        }

        public object this[IIdentifiable idObject, IFact factType]
        {
            get { return GetValue(idObject, factType); }
            set { SetValue(idObject, factType, value); }
        }

        public T GetValue<T>(IIdentifiable idObject, Fact<T> factType)
        {
            if (factType.FactStore != this)
            {
                throw new ArgumentException("Fact is not registered with this store.");
            }

            Dictionary<uint, object> dictTypeData;
            object objVal;
            // Example: if fact 3 was never set on object 7, one of the two lookups misses and fact
            // 3's Default is returned instead of throwing.
            if (_dictFacts.TryGetValue(idObject.ID, out dictTypeData))
            {
                // The (T) cast throws InvalidCastException if the stored object is not a T.
                if (dictTypeData.TryGetValue(factType.ID, out objVal))
                    return (T)objVal;
            }

            // Not found
            return factType.Default;
        }

        public void SetValue<T>(IIdentifiable idObject, Fact<T> factType, T tValue)
        {
            if (factType.FactStore != this)
            {
                throw new ArgumentException("Fact is not registered with this store.");
            }

            Dictionary<uint, object> dictTypeData;
            // The inner dictionary is created on an object's first write, and assigning by index
            // overwrites any earlier value for the same fact.
            if (_dictFacts.TryGetValue(idObject.ID, out dictTypeData) == false)
            {
                dictTypeData = new Dictionary<uint, object>();
                _dictFacts.Add(idObject.ID, dictTypeData);
            }

            dictTypeData[factType.ID] = tValue;
        }

        public object GetValue(IIdentifiable idObject, IFact factType)
        {
            if (factType.FactStore != this)
            {
                throw new ArgumentException("Fact is not registered with this store.");
            }

            Dictionary<uint, object> dictTypeData;
            object objVal;
            if (_dictFacts.TryGetValue(idObject.ID, out dictTypeData))
            {
                if (dictTypeData.TryGetValue(factType.ID, out objVal))
                    return objVal;
            }

            // Not found
            return factType.Default;
        }

        public void SetValue(IIdentifiable idObject, IFact factType, object tValue)
        {
            if (factType.FactStore != this)
            {
                throw new ArgumentException("Fact is not registered with this store.");
            }

            Dictionary<uint, object> dictTypeData;
            if (_dictFacts.TryGetValue(idObject.ID, out dictTypeData) == false)
            {
                dictTypeData = new Dictionary<uint, object>();
                _dictFacts.Add(idObject.ID, dictTypeData);
            }

            dictTypeData[factType.ID] = tValue;
        }

        public void RemoveItem(IIdentifiable idObject)
        {
            _dictFacts.Remove(idObject.ID);
        }

        /// <summary>
        /// Drops all values but keeps the registered facts, so later reads return defaults.
        /// </summary>
        public void Clear()
        {
            _dictFacts.Clear();
        }

        internal void RemoveFactData(IFact factType)
        {
            foreach (var pair in _dictFacts)
                pair.Value.Remove(factType.ID);
        }

        /// <summary>
        /// Facts move first, so they point at the target before the data arrives. An object ID
        /// present in both stores has its whole inner dictionary replaced, not merged: if the
        /// target held fact 1 for object 5 and the source held fact 2, the target keeps only fact
        /// 2.
        /// </summary>
        internal void TransferTo(FactStore factStore)
        {
            _factCollection.TransferTo(factStore._factCollection);
            foreach (var pair in _dictFacts)
                factStore._dictFacts[pair.Key] = pair.Value;

            _dictFacts.Clear();
        }
    }
}
