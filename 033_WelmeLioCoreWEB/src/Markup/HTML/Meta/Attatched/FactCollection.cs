/*
 * Registers facts by name for one FactStore, comparing names case-insensitively, so "TextSize" and
 * "textsize" resolve to the same fact. IDs come from a static counter shared by every collection,
 * so facts in different stores get distinct IDs. The owning FactStore creates the collection and
 * calls TransferTo when its contents move.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched
{
    public class FactCollection
    {
        private readonly FactStore _factStore;

        private static uint s_uintIDNext = 0;
        private readonly Dictionary<string, IFact> _dictFacts = new Dictionary<string, IFact>(StringComparer.InvariantCultureIgnoreCase);

        internal FactCollection(FactStore factStore)
        {
            _factStore = factStore;
        }

        public FactStore FactStore
        {
            get { return _factStore; }
        }

        /// <summary>
        /// An already registered name returns the existing fact and its ID; if it was registered
        /// with another T, the cast throws InvalidCastException.
        /// </summary>
        public Fact<T> Register<T>(string strName)
        {
            IFact fact;
            if (_dictFacts.TryGetValue(strName, out fact) == false)
            {
                fact = new Fact<T>(_factStore, s_uintIDNext++, strName);
                _dictFacts.Add(strName, fact);
            }

            return (Fact<T>)fact;
        }

        /// <summary>
        /// An existing registration wins: its original default is kept and tDefault is ignored.
        /// </summary>
        public Fact<T> Register<T>(string strName, T tDefault)
        {
            IFact fact;
            if (_dictFacts.TryGetValue(strName, out fact) == false)
            {
                fact = new Fact<T>(_factStore, s_uintIDNext++, strName, tDefault);
                _dictFacts.Add(strName, fact);
            }
            
            return (Fact<T>)fact;
        }

        public void UnRegister(string strName)
        {
            IFact fact;
            if (_dictFacts.TryGetValue(strName, out fact))
            {
                // Remove this fact type from the store and from the collection of facts
                _factStore.RemoveFactData(fact);
                _dictFacts.Remove(strName);
            }
        }

        /// <summary>
        /// An unknown name returns null, because TryGetValue leaves fact null and casting null
        /// succeeds; a name registered with another T throws.
        /// </summary>
        public Fact<T> Find<T>(string strName)
        {
            IFact fact;
            _dictFacts.TryGetValue(strName, out fact);

            return (Fact<T>)fact;
        }

        #region Internal Implementation

        /// <summary>
        /// Transfer all the facts from this collecvtion to the target factCollection
        /// </summary>
        /// <param name="factCollection"></param>
        internal void TransferTo(FactCollection factCollection)
        {
            foreach (var namedPair in _dictFacts)
            {
                // A name already in the target keeps the target's fact; the source's fact of that
                // name is dropped by the Clear below and still refers to its old store.
                if (factCollection._dictFacts.ContainsKey(namedPair.Key) == false)
                {
                    // A moved fact now belongs to the target store, where its data goes.
                    namedPair.Value.FactStore = factCollection._factStore;
                    factCollection._dictFacts.Add(namedPair.Key, namedPair.Value);
                }
            }

            _dictFacts.Clear();
        }
        #endregion
   }
}
