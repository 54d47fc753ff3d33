/*
 * Abstract key/value store kept as a List of pairs in insertion order, with keys matched by an
 * equality comparer through linear scans. It offers the same bag and token-resolver surface as the
 * sorted variant, plus bulk removal, existence tests with value predicates and filtering by key.
 * Writes go through _Set and _Remove, which act on every entry with a matching key. Reads use
 * _IndexOf, which finds the first match. Unlike the sorted variant, _Get treats a stored empty
 * value like a missing one.
 */
using WelmeLio.Core.Text.Collections.ValueBag.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelmeLio.Core.Text.Collections.ValueBag
{
    public abstract class ValueListBase<TID, TValue> : IValueBag<TID, TValue>, ITokenResolver where TID : IConvertible
    {
        private readonly bool _bRemoveEmpty = true;
        /// <summary>
        /// Insertion order is the order seen by enumeration, ListTokenNames and Tokens.
        /// </summary>
        private readonly List<KeyValuePair<TID, TValue>> _lstValues;
        private readonly IEqualityComparer<TID> _equalityComparer;
        private IFormatProvider _formatProvider;
        protected ValueListBase(bool bRemoveEmpty)
        : this(bRemoveEmpty, null, null, null) { }
        protected ValueListBase(bool bRemoveEmpty, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
        : this(bRemoveEmpty, null, null, enumSource) { }
        protected ValueListBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer)
        : this(bRemoveEmpty, equalityComparer, null, null) { }
        protected ValueListBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
        : this(bRemoveEmpty, equalityComparer, null, enumSource) { }
        protected ValueListBase(bool bRemoveEmpty, IFormatProvider formatProvider)
        : this(bRemoveEmpty, null, formatProvider, null) { }
        protected ValueListBase(bool bRemoveEmpty, IFormatProvider formatProvider, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
        : this(bRemoveEmpty, null, formatProvider, enumSource) { }
        /// <summary>
        /// enumSource is copied as given, without applying the empty-value rule or merging
        /// duplicate keys, so the list can start with repeated keys.
        /// </summary>
        protected ValueListBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer, IFormatProvider formatProvider, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
        {
            _bRemoveEmpty = bRemoveEmpty;
            if (enumSource != null)
            {
                _lstValues = new List<KeyValuePair<TID, TValue>>(enumSource);
            }
            else
            {
                _lstValues = new List<KeyValuePair<TID, TValue>>();
            }
            // Without a comparer, keys are matched with the key type's default equality.
            _equalityComparer = equalityComparer ?? EqualityComparer<TID>.Default;
            _formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }
        public int Count => _lstValues.Count;
        public IFormatProvider RegionalInfo
        {
            get => _formatProvider;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Provider cannot be null.");
                }
                _formatProvider = value;
            }
        }
        public TValue this[TID tID]
        {
            get => _Get(tID, EmptyValue);
            set => _Set(tID, value);
        }
        public IEnumerator<KeyValuePair<TID, TValue>> GetEnumerator() => _lstValues.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _lstValues.GetEnumerator();
        public void SetValue(TID tID, TValue tValue) => _Set(tID, tValue);
        /// <summary>
        /// Removes on an empty value even when removal is turned off. Example: with removal off,
        /// SetValue(k, null) stores null, but SetRemoveValue(k, null) deletes k.
        /// </summary>
        public void SetRemoveValue(TID tID, TValue tValue)
        {
            if (IsEmptyValue(tValue))
            {
                _Remove(tID);
            }
            else
            {
                _Set(tID, tValue);
            }
        }
        public TValue GetValue(TID tID, TValue tDefault) => _Get(tID, tDefault);
        public TConv GetValue<TConv>(TID tID, TConv tDefault) => _GetAs(tID, tDefault);
        public void Remove(TID tID) => _Remove(tID);
        /// <summary>
        /// Each ID goes through _Remove, so every entry with that key is removed.
        /// </summary>
        public void Remove(IEnumerable<TID> enumID)
        {
            foreach (TID tID in enumID)
            {
                _Remove(tID);
            }
        }
        public void RemoveExcept(IEnumerable<TID> enumID)
        {
            // Keeps only the entries whose key appears in enumID, matched with the bag's comparer.
            // The index advances only when an entry is kept, because RemoveAt shifts the next
            // entry into the current slot.
            HashSet<TID> hashID = new HashSet<TID>(enumID, _equalityComparer);
            for (int deletePos = 0; deletePos < _lstValues.Count;)
            {
                if (hashID.Contains(_lstValues[deletePos].Key))
                {
                    ++deletePos;
                }
                else
                {
                    _lstValues.RemoveAt(deletePos);
                }
            }
        }
        public void Clear() => _lstValues.Clear();
        /// <summary>
        /// True for a present key even if its stored value is empty, whereas _Get returns the
        /// fallback for it.
        /// </summary>
        public bool Contains(TID tID) => _IndexOf(tID) != -1;
        public bool Contains(TID tID, Func<TValue, bool> funcTest)
        {
            int iIndex = _IndexOf(tID);
            // Only the first entry with the key is tested; a null funcTest makes this a plain
            // presence check.
            return iIndex != -1 && (funcTest == null || funcTest.Invoke(_lstValues[iIndex].Value));
        }
        public bool ContainsAny(IEnumerable<TID> enumID) => ContainsAny(enumID, null);
        public bool ContainsAny(IEnumerable<TID> enumID, Func<TValue, bool> funcTest)
        {
            // Stops at the first entry whose key is listed and whose value passes the test; an
            // empty enumID gives false.
            HashSet<TID> hashID = new HashSet<TID>(enumID, _equalityComparer);
            for (int listPos = 0; listPos < _lstValues.Count; listPos++)
            {
                KeyValuePair<TID, TValue> dictValue = _lstValues[listPos];
                if (hashID.Contains(dictValue.Key) && (funcTest == null || funcTest.Invoke(dictValue.Value)))
                {
                    return true;
                }
            }
            return false;
        }
        public object ResolveTokenValue(string strName)
        {
            try
            {
                // A parse failure gives null, but a missing key gives default(TValue), e.g. a
                // boxed 0 when TValue is int, not null.
                return _Get(_ParseID(strName), default(TValue));
            }
            catch (Exception)
            {
            }
            return null;
        }
        public IEnumerable<KeyValuePair<TID, TValue>> FilterByID(Func<TID, bool> funcFilter)
            => _lstValues.Where(dictValue => funcFilter.Invoke(dictValue.Key));
        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            foreach (var dictValue in _lstValues)
            {
                string strName = dictValue.Key.ToString(CultureInfo.InvariantCulture);
                if (predicateFilter == null || predicateFilter.Invoke(strName))
                {
                    yield return strName;
                }
            }
        }
        public IEnumerable<TID> Tokens() => _lstValues.Select(o => o.Key);
        protected virtual TValue EmptyValue => default(TValue);
        protected virtual bool IsEmptyValue(TValue tValue) => object.Equals(tValue, default(TValue));
        protected TID _ParseID(string strName) => (TID)Enum.Parse(typeof(TID), strName, true);
        protected void _Set(TID tID, TValue tValue)
        {
            if (_bRemoveEmpty && IsEmptyValue(tValue))
            {
                _Remove(tID);
                return;
            }
            // The scan runs past the first match and replaces every entry with the key, which also
            // updates duplicates that came from the constructor.
            int iPos = 0;
            KeyValuePair<TID, TValue> dictValue;
            bool bFound = false;
            for (; iPos < _lstValues.Count; iPos++)
            {
                dictValue = _lstValues[iPos];
                if (_equalityComparer.Equals(dictValue.Key, tID))
                {
                    _lstValues[iPos] = new KeyValuePair<TID, TValue>(tID, tValue);
                    bFound = true;
                }
            }
            // A new key is appended, keeping insertion order.
            if (!bFound)
            {
                _lstValues.Add(new KeyValuePair<TID, TValue>(tID, tValue));
            }
        }
        protected void _Remove(TID tID)
        {
            // The loop skips the increment after a removal, since RemoveAt shifts the next entry
            // into this index; this removes all duplicates.
            for (int deletePos = 0; deletePos < _lstValues.Count;)
            {
                if (_equalityComparer.Equals(_lstValues[deletePos].Key, tID))
                {
                    _lstValues.RemoveAt(deletePos);
                    continue;
                }
                deletePos++;
            }
        }
        protected TValue _Get(TID tID, TValue tDefault)
        {
            int iIndex = _IndexOf(tID);
            TValue dictValue = default(TValue);
            if (iIndex != -1)
            {
                dictValue = _lstValues[iIndex].Value;
            }
            // An empty stored value yields tDefault, e.g. a string bag with removal off that
            // stores null returns tDefault for that key.
            return IsEmptyValue(dictValue) ? tDefault : dictValue;
        }
        /// <summary>
        /// Returns the value of the first entry that satisfies the predicate, or tDefault when none
        /// does or that value is empty.
        /// </summary>
        protected TValue _Get(Predicate<TValue> predValidate, TValue tDefault)
        {
            int iIndex = _IndexOf(predValidate);
            TValue dictValue = default(TValue);
            if (iIndex != -1)
            {
                dictValue = _lstValues[iIndex].Value;
            }
            return IsEmptyValue(dictValue) ? tDefault : dictValue;
        }
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault)
        {
            int iIndex = _IndexOf(tID);
            if (iIndex != -1)
            {
                try
                {
                    Type t = Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv);
                    KeyValuePair<TID, TValue> dictValue = _lstValues[iIndex];
                    // Unlike _Get, a stored empty value is converted rather than replaced, e.g.
                    // null into a string target gives null. Any conversion error returns tDefault.
                    return (TConv)Convert.ChangeType(dictValue.Value, t, _formatProvider);
                }
                catch (Exception)
                {
                }
            }
            return tDefault;
        }
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault, Predicate<TConv> predValidate)
        {
            int iIndex = _IndexOf(tID);
            if (iIndex != -1)
            {
                try
                {
                    Type t = Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv);
                    TConv tConv = (TConv)Convert.ChangeType(_lstValues[iIndex].Value, t, _formatProvider);
                    // A converted value that fails the predicate falls back to tDefault.
                    if (predValidate.Invoke(tConv))
                    {
                        return tConv;
                    }
                }
                catch (Exception)
                {
                }
            }
            return tDefault;
        }
        /// <summary>
        /// Linear scan that returns the first matching index or -1, so lookups cost time in
        /// proportion to the list length.
        /// </summary>
        private int _IndexOf(TID tID)
        {
            for (int iPos = 0; iPos < _lstValues.Count; iPos++)
            {
                if (_equalityComparer.Equals(_lstValues[iPos].Key, tID))
                {
                    return iPos;
                }
            }
            return -1;
        }
        /// <summary>
        /// Index of the first entry whose value satisfies the predicate, or -1.
        /// </summary>
        private int _IndexOf(Predicate<TValue> predValidate)
        {
            for (int iPos = 0; iPos < _lstValues.Count; iPos++)
            {
                if (predValidate.Invoke(_lstValues[iPos].Value))
                {
                    return iPos;
                }
            }
            return -1;
        }
    }
}
