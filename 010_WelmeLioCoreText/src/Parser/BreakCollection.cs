/*
 * Stores Break objects keyed by their ID and keeps each break's owner back-reference pointing at
 * the one collection that holds it. Every insert, set, remove and clear first runs an On* hook,
 * which updates _bcOwner and raises the recompile flag, and only then changes the dictionary.
 * CompileEnabled fills a list the caller passes in with the enabled breaks, but only while the
 * flag is raised, so between changes the list is left as it was. Adding or setting a break that
 * another collection owns first removes it from that collection.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Text.Parser.Breaks;

namespace WelmeLio.Core.Text.Parser
{
    public class BreakCollection
    {
        /// <summary>
        /// Keys are break IDs. The indexer setter and Add both reject a break whose ID differs from
        /// the key it would be stored under, or that is already taken.
        /// </summary>
        private Dictionary<int, Break> _dictContainer;
        /// <summary>
        /// Raised by every mutating hook and by Recompile, and lowered only after CompileEnabled
        /// has refilled the caller's list. It starts false, so a collection that was never changed
        /// leaves the list untouched.
        /// </summary>
        private bool _bNeedsRecompile;

        internal BreakCollection()
        {
            _dictContainer = new Dictionary<int, Break>();
        }

        ////////////////////////////////////////////////////////////////////////////////
        #region Collection stuff

        public int Count { get { return _dictContainer.Count; } }

        public Break this[int key]
        {
            get { return _dictContainer[key]; }
            set
            {
                if (key != value.ID)
                    throw new ArgumentException("The key must match the break's ID.", "key");

                // The old break at this key loses its owner only when it is a different object.
                // Setting the same break again just runs OnSet once more.
                Break bOldVal;
                if (_dictContainer.TryGetValue(key, out bOldVal) && !ReferenceEquals(bOldVal, value))
                    OnRemove(bOldVal);

                OnSet(value);
                _dictContainer[key] = value;
            }
        }

        public void Add(Break value)
        {
            if (_dictContainer.ContainsKey(value.ID))
                throw new BreakExistsException("A break '" + value.ID + "' already exists in this collection.");

            OnInsert(value);
            _dictContainer.Add(value.ID, value);
        }

        public Boolean Contains(Int32 value) { return _dictContainer.ContainsKey(value); }
        public Boolean Contains(Break value) { return _dictContainer.ContainsKey(value.ID); }

        public void Remove(Int32 value)
        {
            Break bOldVal = this[value];
            if (bOldVal != null) { Remove(bOldVal); }
        }
        public void Remove(Break value)
        {
            OnRemove(value);
            _dictContainer.Remove(value.ID);
        }

        internal void Relocate(Break value, Int32 nNewID)
        {
            // The target ID is checked before the old key is removed, so a throw leaves the
            // dictionary as it was.
            if (_dictContainer.ContainsKey(nNewID))
                throw new BreakExistsException("A break '" + nNewID + "' already exists in this collection.");

            _dictContainer.Remove(value.ID);
            _dictContainer.Add(nNewID, value);
        }

        public void Clear()
        {
            // OnClear has to run before the dictionary is emptied, because it walks the entries to
            // drop their owner references.
            OnClear();
            _dictContainer.Clear();
        }

        #endregion

        ////////////////////////////////////////////////////////////////////////////////

        public void EnableAll(bool bEnable)
        {
            foreach (KeyValuePair<Int32, Break> kp in _dictContainer)
                kp.Value.Enabled = bEnable;
        }
        
        internal void Recompile() { _bNeedsRecompile = true; }
        internal void CompileEnabled(List<Break> alEnabled)
        {
            if (_bNeedsRecompile)
            {
                // The list is rebuilt from scratch in dictionary enumeration order.
                alEnabled.Clear();
                foreach (KeyValuePair<Int32, Break> kp in _dictContainer)
                    if (kp.Value.Enabled) { alEnabled.Add(kp.Value); }

                _bNeedsRecompile = false;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////

        protected virtual void OnClear()
        {
            foreach (KeyValuePair<Int32, Break> kp in _dictContainer)
                kp.Value._bcOwner = null;

            _bNeedsRecompile = true;
        }

        protected virtual void OnInsert(Break value)
        {
            // A break owned by another collection is removed from it, so a break never sits in two
            // collections. A break this collection already owns is not removed.
            if (value._bcOwner != null
            && !ReferenceEquals(value._bcOwner, this))
                value._bcOwner.Remove(value);

            value._bcOwner = this;
            _bNeedsRecompile = true;
        }

        protected virtual void OnRemove(Break value)
        {
            value._bcOwner = null;
            _bNeedsRecompile = true;
        }
        protected virtual void OnSet(Break value)
        {
            if (value._bcOwner != null
            && !ReferenceEquals(value._bcOwner, this))
                value._bcOwner.Remove(value);

            value._bcOwner = this;
            _bNeedsRecompile = true;
        }
    }
}
