/*
 * Keeps an ordered list of Mapping entries keyed by source column name, compared ordinally without
 * regard to case, so each name appears at most once. The public Add overloads build a Mapping and
 * hand it to the private Add, which uses FindByName to either append a new entry or replace an
 * existing one in place. Removal by name, the string indexer, IndexOf and ResolveName all go
 * through the same linear name search. Once callers have set each entry's Destination,
 * BuildMappingArray turns the list into an array indexed by source ordinal.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Collections {

    public class
    MappingCollection
    {
        #region --[ Constructor ]---------------------------------
        public
        MappingCollection()
        {
        }
        #endregion


        #region --[ Add Methods ]-------------------------------------
        public int
        Add(
            string strName,
            int nOrdinal
            )
        {
            return Add(new Mapping(strName, nOrdinal));
        }


        public int
        Add(
            string strName,
            int nOrdinal,
            bool bRequired
            )
        {
            return Add(new Mapping(strName, nOrdinal, bRequired));
        }


        public int
        Add(
            string strName,
            int nOrdinal,
            bool bRequired,
            int nDefault
            )
        {
            return Add(new Mapping(strName, nOrdinal, bRequired, nDefault));
        }
        #endregion


        #region --[ Remove Methods ]----------------------------------
        public void
        Remove(
            string strName
            )
        {
            // A name that matches no entry is ignored instead of raising.
            int nIndex = FindByName(strName);

            if (nIndex != -1)
                _lstEntries.RemoveAt(nIndex);
        }


        public void
        Remove(
            Mapping value
            )
        {
            // Mapping does not override Equals, so this removes only this same instance, not
            // another entry holding equal values.
            _lstEntries.Remove(value);
        }


        public void
        RemoveAt(
            int index
            )
        {
            _lstEntries.RemoveAt(index);
        }
        #endregion


        #region --[ Contains Method ]---------------------------------
        public bool
        Contains(
            Mapping value
            )
        {
            return (_lstEntries.Contains(value));
        }
        #endregion


        #region --[ IndexOf Method ]----------------------------------
        public int
        IndexOf(
            string strName
            )
        {
            return FindByName(strName);
        }
        #endregion


        #region --[ Clear Method ]-------------------------------------
        public void
        Clear()
        {
            _lstEntries.Clear();
        }
        #endregion


        public int
        Count { get { return _lstEntries.Count; } }


        public Mapping
        this[int index] { get { return _lstEntries[index]; } }


        /// <summary>
        /// Returns null instead of throwing when no entry has the name.
        /// </summary>
        public Mapping
        this[string strName] { get { int i = FindByName(strName); if (i != -1) return _lstEntries[i]; else return null; } }


        #region --[ Private Methods ]---------------------------------
        private int
        Add(
            Mapping value
            )
        {
            // Replacing keeps the index, so the old entry and any Destination set on it are
            // dropped; e.g. adding "Id" and then "ID" leaves one entry at index 0 holding the
            // second mapping.
            int index = FindByName(value.Source.Name);
            if (index == -1)
            {
                index = _lstEntries.Count;

                _lstEntries.Add(value);
            }
            else
            {
                _lstEntries[index] = value;
            }

            return index;
        }


        private int
        FindByName(
            string strName
            )
        {
            for (int i = 0; i < _lstEntries.Count; i++)
            {
                // The loop returns at the first case-insensitive hit, so the earliest entry wins.
                if (string.Compare(strName, this[i].Source.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            }

            return -1;
        }
        #endregion


        public int[]
        BuildMappingArray()
        {
            int[] arrMap = null;
            // Starts at 0, so an empty collection still yields a one-element array.
            int nMaxOrdinal = 0;

            for (int i = 0; i < _lstEntries.Count; i++)
            {
                var entry = _lstEntries[i];

                if (entry.Source.Ordinal > nMaxOrdinal)
                    nMaxOrdinal = entry.Source.Ordinal;
            }

            // Sized to the largest source ordinal plus one, and ordinals that no entry uses keep
            // 0; for sources 0 and 3 the array has four slots.
            arrMap = new int[nMaxOrdinal + 1];

            for (int i = 0; i < _lstEntries.Count; i++)
            {
                var entry = _lstEntries[i];

                // Entries without a destination map to -1; e.g. source 2 with destination 5 gives
                // arrMap[2] == 5.
                if (entry.Destination != null)
                    arrMap[entry.Source.Ordinal] = entry.Destination.Ordinal;
                else
                    arrMap[entry.Source.Ordinal] = -1;
            }

            return arrMap;
        }


        public int
        ResolveName(
            string strName,
            int intDefault
            )
        {
            // Yields the entry's position in this collection, not its source or destination
            // ordinal, and intDefault when the name is absent.
            int nIndex = FindByName(strName);

            if (nIndex != -1)
                return nIndex;

            return intDefault;
        }


        public System.Collections.IEnumerator
        GetEnumerator()
        {
            return _lstEntries.GetEnumerator();
        }


        #region --[ Private Data ]-------------------------------------------
        private readonly List<Mapping> _lstEntries = new List<Mapping>();
        #endregion

    }

}
