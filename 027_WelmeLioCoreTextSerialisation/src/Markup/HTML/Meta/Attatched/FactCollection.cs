/*
 * Keeps the named facts of one FactStore, matching names without regard to case. Register makes a
 * Fact<T> on a name's first use and returns the stored one after that; UnRegister has the store
 * drop the fact's data and then forgets the name. TransferTo moves facts into another collection
 * and points each one at the target's store. Ids come from one static counter shared by all
 * collections.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched
{
    public class FactCollection
    {
        private readonly FactStore _factStore;

        private readonly Dictionary<string, IFact> _dictFacts = new Dictionary<string, IFact>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Static, so ids rise across every collection rather than per collection: the first fact
        /// created anywhere gets 0, the next 1.
        /// </summary>
        private static uint s_uintIDNext;

        internal FactCollection(FactStore factStore)
        {
            _factStore = factStore;
        }

        public FactStore FactStore
        {
            get
            {
                return _factStore;
            }
        }

        public Fact<T> Register<T>(string strName)
        {
            IFact ifact;

            // "Title" and then "TITLE" give back the same fact. A name already held under another
            // T makes the cast below throw InvalidCastException.
            if (!_dictFacts.TryGetValue(strName, out ifact))
            {
                ifact = new Fact<T>(_factStore, s_uintIDNext++, strName);
                _dictFacts.Add(strName, ifact);
            }

            return (Fact<T>)ifact;
        }

        public Fact<T> Register<T>(string strName, T tDefault)
        {
            IFact ifact;

            // For a name already held, tDefault is ignored and the stored fact keeps the default
            // it was created with.
            if (!_dictFacts.TryGetValue(strName, out ifact))
            {
                ifact = new Fact<T>(_factStore, s_uintIDNext++, strName, tDefault);
                _dictFacts.Add(strName, ifact);
            }

            return (Fact<T>)ifact;
        }

        public void UnRegister(string strName)
        {
            IFact ifact;

            if (_dictFacts.TryGetValue(strName, out ifact))
            {
                // The store's data goes first, then the name; an unknown name does nothing.
                _factStore.RemoveFactData(ifact);

                _dictFacts.Remove(strName);
            }
        }

        public Fact<T> Find<T>(string strName)
        {
            IFact ifact;

            _dictFacts.TryGetValue(strName, out ifact);

            // An unknown name leaves ifact null, so null is returned; a fact held under another T
            // makes the cast throw.
            return (Fact<T>)ifact;
        }

        internal void TransferTo(FactCollection factCollection)
        {
            foreach (KeyValuePair<string, IFact> kvp in _dictFacts)
            {
                // A name the target already holds keeps the target's fact, and this collection's
                // fact of that name is not moved.
                if (!factCollection._dictFacts.ContainsKey(kvp.Key))
                {
                    // A moved fact now belongs to the target store, where its data goes.
                    kvp.Value.FactStore = factCollection._factStore;
                    factCollection._dictFacts.Add(kvp.Key, kvp.Value);
                }
            }

            // Every entry is cleared, moved or not, so this collection is empty after a transfer.
            _dictFacts.Clear();
        }
    }
}
