/*
 * The same value bag contract as ValueBagBase, stored in a SortedList so that enumeration,
 * ListTokenNames and Tokens give keys in comparer order. It keeps the remove-on-empty rule in _Set
 * and the enum-name token lookup. It has no seeding constructor and no SetValueIfMissing, and its
 * typed reads pass every found value straight to Convert.ChangeType.
 */
using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    public abstract class ValueBagSortedBase<TID, TValue> : IValueBag<TID, TValue>, ITokenResolver where TID : IConvertible
    {
        private readonly bool _bRemoveEmpty = true;
        /// <summary>
        /// SortedList keeps keys in comparer order; lookups are binary searches, while inserts and
        /// removes shift later entries.
        /// </summary>
        private readonly SortedList<TID, TValue> _slstValues;

        private IFormatProvider _formatProvider;

        protected ValueBagSortedBase(bool bRemoveEmpty)
            : this(bRemoveEmpty, null, null)
        {
        }

        /// <summary>
        /// This is an ordering comparer, and two keys are the same key when it returns 0, so a
        /// case-insensitive comparer merges keys that differ only in case.
        /// </summary>
        protected ValueBagSortedBase(bool bRemoveEmpty, IComparer<TID> equalityComparer)
            : this(bRemoveEmpty, equalityComparer, null)
        {
        }

        protected ValueBagSortedBase(bool bRemoveEmpty, IFormatProvider formatProvider)
            : this(bRemoveEmpty, null, formatProvider)
        {
        }

        protected ValueBagSortedBase(bool bRemoveEmpty, IComparer<TID> equalityComparer, IFormatProvider formatProvider)
        {
            _bRemoveEmpty = bRemoveEmpty;
            if (equalityComparer != null)
                _slstValues = new SortedList<TID, TValue>(equalityComparer);
            else
                _slstValues = new SortedList<TID, TValue>();

            // Falls back to the invariant culture so conversions always have a provider.
            _formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }

        #region IValueBag members

        #region Properties

        public int Count
        {
            get { return _slstValues.Count; }
        }

        public IFormatProvider RegionalInfo
        {
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Provider cannot be null.");
                _formatProvider = value;
            }
            get { return _formatProvider; }
        }

        // indexing property
        public TValue this[TID tID]
        {
            set { _Set(tID, value); }
            // A missing key reads as EmptyValue, which is default(TValue) unless a subclass
            // overrides it.
            get { return _Get(tID, EmptyValue); }
        }

        #endregion Properties

        public IEnumerator<KeyValuePair<TID, TValue>> GetEnumerator()
        {
            return _slstValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _slstValues.GetEnumerator();
        }

        public void SetValue(TID tID, TValue tValue)
        {
            _Set(tID, tValue);
        }

        public TValue GetValue(TID tID, TValue tDefault)
        {
            return _Get(tID, tDefault);
        }

        public TConv GetValue<TConv>(TID tID, TConv tDefault)
        {
            return _GetAs(tID, tDefault);
        }

        public void Remove(TID tID)
        {
            _slstValues.Remove(tID);
        }

        public void Clear()
        {
            _slstValues.Clear();
        }

        public bool Contains(TID tID)
        {
            return _slstValues.ContainsKey(tID);
        }

        #endregion IValueBag members

        #region ITokenResolver Members

        /// <summary>
        /// Returns null when the name is not a member of enum TID, when TID is not an enum
        /// (Enum.Parse throws and the catch swallows it), or when the key is absent.
        /// </summary>
        public object ResolveTokenValue(string strName)
        {
            try
            {
                TValue tValue;
                if (_slstValues.TryGetValue(_ParseID(strName), out tValue))
                    return tValue;
            }
            catch (Exception)    //don't crash on parse failure - just ignore
            {
            }

            return null;
        }

        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            // Yields keys in sorted order, formatted with the invariant culture; a null filter
            // accepts every key.
            foreach (KeyValuePair<TID, TValue> kvp in _slstValues)
            {
                string strIdentifier = kvp.Key.ToString(CultureInfo.InvariantCulture);
                if (predicateFilter == null || predicateFilter(strIdentifier))
                    yield return strIdentifier;
            }
        }

        public IEnumerable<TID> Tokens()
        {
            // Returns the list's live key collection rather than a snapshot, so later changes to
            // the bag show through it.
            return _slstValues.Keys;
        }

        #endregion ITokenResolver Members

        protected virtual TValue EmptyValue
        {
            get { return default(TValue); }
        }

        protected virtual bool IsEmptyValue(TValue tValue)
        {
            return Equals(tValue, default(TValue));
        }

        protected TID _ParseID(string strName)
        {
            return (TID)Enum.Parse(typeof(TID), strName, true);
        }

        protected void _Set(TID tID, TValue tValue)
        {
            // With bRemoveEmpty set, storing any value that IsEmptyValue accepts deletes the key.
            if (_bRemoveEmpty && IsEmptyValue(tValue))
                _slstValues.Remove(tID);
            else
                _slstValues[tID] = tValue;
        }

        protected TValue _Get(TID tID, TValue tDefault)
        {
            TValue tValue;
            if (_slstValues.TryGetValue(tID, out tValue))
                return tValue;

            return tDefault;
        }

        protected TValue _Get(TID tID, TValue tDefault, Predicate<TValue> predValidate)
        {
            TValue tValue;
            if (_slstValues.TryGetValue(tID, out tValue))
                if (predValidate(tValue))
                    return tValue;

            return tDefault;
        }

        /// <summary>
        /// Unlike ValueBagBase, this has no default-value shortcut; nullable targets convert
        /// through their underlying type.
        /// </summary>
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault)
        {
            TValue tValue;
            if (_slstValues.TryGetValue(tID, out tValue))
                try
                {
                    // The null-coalesce picks int for int? and TConv itself otherwise. Example: a
                    // stored "7" read as int? converts to 7 and unboxes into int?. A stored null
                    // returns null for reference targets and throws for value types, which leads
                    // to tDefault.
                    return (TConv)Convert.ChangeType(tValue, Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv), _formatProvider);
                }
                catch (Exception) { }

            return tDefault;
        }

        protected TConv _GetAs<TConv>(TID tID, TConv tDefault, Predicate<TConv> predValidate)
        {
            TValue tValue;
            if (_slstValues.TryGetValue(tID, out tValue))
                try
                {
                    // predValidate runs inside the try, so an exception it throws also yields
                    // tDefault.
                    TConv convItem = (TConv)Convert.ChangeType(tValue, Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv), _formatProvider);
                    if (predValidate(convItem))
                        return convItem;
                }
                catch (Exception) { }

            return tDefault;
        }
    }
}
