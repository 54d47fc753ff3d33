/*
 * Keeps data attached to identifiable objects, indexed first by object ID and then by fact ID. It
 * also owns the FactCollection of fact descriptors. Each read or write first checks that the
 * fact's FactStore is this instance, then looks up or creates the dictionary for that object, and
 * a read with nothing stored yields the fact's default. Data can be dropped for a whole object or
 * a whole fact kind, and TransferTo moves descriptors and data into another store.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched
{
    using System;
    using System.Collections.Generic;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;

    public class FactStore
    {
        // ====================================================================================================
        private readonly FactCollection             _factCollection;

        // Key : Object.ID
        //   Key : FactType.ID
        //   Value : DATA
        private readonly Dictionary<UInt64,
                                    Dictionary<
                                        UInt32,
                                        Object
                                    >
                                   > _dictFacts = new Dictionary<UInt64, Dictionary<UInt32, Object>>();

        // ====================================================================================================
        public FactStore()
        {
            _factCollection = new FactCollection(this);
        }

        // ====================================================================================================
        #region ACCESSORS

        // ----------------------------------------------------------------------------------------------------
        public FactCollection Facts
        {
            get
            {
                return (_factCollection);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public Object this[IIdentifiable idObject, IFact factType]
        {
            get
            {
                return (GetValue(idObject, factType));
            }
            set
            {
                SetValue(idObject, factType, value);
            }
        }

        // ====================================================================================================
        #endregion
        #region FUNCTIONS

        // ----------------------------------------------------------------------------------------------------
        public T GetValue<T>(IIdentifiable idObject,
                             Fact<T>       factType)
        {
            // Compares references, so a fact whose FactStore is another store throws even when its
            // ID matches one used here.
            if (!ReferenceEquals(factType.FactStore, this))
                throw (new ArgumentException("Fact is not registered with this store."));

            Dictionary<UInt32, Object> dictObject;
            Object objData;

            // A miss at either level returns the default, and a read never creates entries.
            if ((_dictFacts.TryGetValue(idObject.ID, out dictObject)) &&
                (dictObject.TryGetValue(factType.ID, out objData)))
                return ((T)objData);

            return (factType.Default);
        }

        // ----------------------------------------------------------------------------------------------------
        public void SetValue<T>(IIdentifiable idObject,
                                Fact<T>       factType,
                                T             tValue)
        {
            if (!ReferenceEquals(factType.FactStore, this))
                throw (new ArgumentException("Fact is not registered with this store."));

            Dictionary<UInt32, Object> dictObject;

            // The inner dictionary is created on the first write for an object and kept
            // afterwards.
            if (!_dictFacts.TryGetValue(idObject.ID, out dictObject))
            {
                dictObject = new Dictionary<UInt32, Object>();
                _dictFacts.Add(idObject.ID, dictObject);
            }

            // Indexer assignment replaces any earlier value for the same fact instead of throwing.
            dictObject[factType.ID] = tValue;
        }

        // ----------------------------------------------------------------------------------------------------
        public Object GetValue(IIdentifiable idObject,
                               IFact         factType)
        {
            if (!ReferenceEquals(factType.FactStore, this))
                throw (new ArgumentException("Fact is not registered with this store."));

            Dictionary<UInt32, Object> dictObject;
            Object objData;

            if ((_dictFacts.TryGetValue(idObject.ID, out dictObject)) &&
                (dictObject.TryGetValue(factType.ID, out objData)))
                return (objData);

            // On a miss this returns IFact.Default, which for a Fact<T> is its default, boxed.
            return (factType.Default);
        }

        // ----------------------------------------------------------------------------------------------------
        public void SetValue(IIdentifiable idObject,
                             IFact         factType,
                             Object        tValue)
        {
            // Accepts any object without comparing it with factType.TypeData.
            if (!ReferenceEquals(factType.FactStore, this))
                throw (new ArgumentException("Fact is not registered with this store."));

            Dictionary<UInt32, Object> dictObject;

            if (!_dictFacts.TryGetValue(idObject.ID, out dictObject))
            {
                dictObject = new Dictionary<UInt32, Object>();
                _dictFacts.Add(idObject.ID, dictObject);
            }

            dictObject[factType.ID] = tValue;
        }

        // ----------------------------------------------------------------------------------------------------
        public void RemoveItem(IIdentifiable idObject)
        {
            // Drops every fact for the object at once, and an unknown ID is ignored.
            _dictFacts.Remove(idObject.ID);
        }

        // ----------------------------------------------------------------------------------------------------
        internal void RemoveFactData(IFact factType)
        {
            // Removes one fact ID from every object. An object left with no facts keeps an empty
            // inner dictionary.
            foreach (var kveFacts in _dictFacts)
            {
                kveFacts.Value.Remove(factType.ID);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        internal void TransferTo(FactStore factStore)
        {
            // The descriptors move first through FactCollection.TransferTo, and the object data
            // follows.
            _factCollection.TransferTo(factStore._factCollection);

            foreach (var kveObjects in _dictFacts)
            {
                // Each inner dictionary is handed over by reference and replaces any entry the
                // target had for that object ID. If target object 7 holds fact 1 and this store's
                // object 7 holds fact 2, the target ends with only fact 2 for object 7.
                factStore._dictFacts[kveObjects.Key] = kveObjects.Value;
            }

            // After the move, this store holds no object data, though its fact descriptors were
            // handled by FactCollection.TransferTo.
            _dictFacts.Clear();
        }

        // ====================================================================================================
        #endregion
    }
}
