/*
 * Abstract key/value store kept sorted by key in a SortedList, serving both IValueBag and
 * ITokenResolver. Writes go through _Set, which can drop an entry instead of storing an empty
 * value. Reads return the stored value or a fallback, or convert it with Convert.ChangeType under
 * a format provider that defaults to the invariant culture. Token names are turned into keys with
 * Enum.Parse, so name lookups can only succeed when TID is an enum type. Subclasses decide what
 * counts as empty through EmptyValue and IsEmptyValue.
 */
using WelmeLio.Core.Text.Collections.ValueBag.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace WelmeLio.Core.Text.Collections.ValueBag
{
    public abstract class ValueBagSortedBase<TID, TValue> : IValueBag<TID, TValue>, ITokenResolver   where TID : IConvertible
    {
        /// <summary>
        /// When true, assigning an empty value removes the key instead of storing it.
        /// </summary>
        private readonly bool _bRemoveEmpty = true;
        private readonly SortedList<TID, TValue> _slstValues;
        private IFormatProvider _formatProvider;
        protected ValueBagSortedBase(bool bRemoveEmpty) : this(bRemoveEmpty, null, null) { }
        protected ValueBagSortedBase(bool bRemoveEmpty, IComparer<TID> equalityComparer) : this(bRemoveEmpty, equalityComparer, null) { }
        protected ValueBagSortedBase(bool bRemoveEmpty, IFormatProvider formatProvider) : this(bRemoveEmpty, null, formatProvider) { }
        /// <summary>
        /// A given comparer both orders and matches keys; without one the key type's default
        /// comparer is used.
        /// </summary>
        protected ValueBagSortedBase(bool bRemoveEmpty, IComparer<TID> equalityComparer, IFormatProvider formatProvider)
        {
            _bRemoveEmpty = bRemoveEmpty;
            if (equalityComparer != null)
            {
                _slstValues = new SortedList<TID, TValue>(equalityComparer);
            }
            else
            {
                _slstValues = new SortedList<TID, TValue> ();
            }
            _formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }
        public int Count => _slstValues.Count;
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
            // A missing key reads as EmptyValue, so an absent key and an empty value look the same
            // to callers.
            get => _Get(tID, EmptyValue);
            set => _Set(tID, value);
        }
        public IEnumerator<KeyValuePair<TID, TValue>> GetEnumerator() => _slstValues.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _slstValues.GetEnumerator();
        public void SetValue(TID tID, TValue tValue) => _Set(tID, tValue);
        public TValue GetValue(TID tID, TValue tDefault) => _Get(tID, tDefault);
        public TConv GetValue<TConv>(TID tID, TConv tDefault) => _GetAs(tID, tDefault);
        public void Remove(TID tID) => _slstValues.Remove(tID);
        public void Clear() => _slstValues.Clear();
        public bool Contains(TID tID) => _slstValues.ContainsKey(tID);
        /// <summary>
        /// Returns null when the name does not parse to a key or the key is absent; parse
        /// exceptions are swallowed.
        /// </summary>
        public object ResolveTokenValue(string strName)
        {
            try
            {
                if (_slstValues.TryGetValue(_ParseID(strName), out TValue tValue))
                {
                    return tValue;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            foreach (var dictValue in _slstValues)
            {
                // Names are produced in the list's sorted key order and formatted with the
                // invariant culture.
                string strName = dictValue.Key.ToString(CultureInfo.InvariantCulture);
                if (predicateFilter == null || predicateFilter.Invoke(strName))
                {
                    yield return strName;
                }
            }
        }
        public IEnumerable<TID> Tokens() => _slstValues.Keys;
        protected virtual TValue EmptyValue => default(TValue);
        protected virtual bool IsEmptyValue(TValue tValue) => object.Equals(tValue, default(TValue));
        /// <summary>
        /// Case-insensitive parse; it throws when TID is not an enum or the name matches no member.
        /// </summary>
        protected TID _ParseID(string strName) => (TID)Enum.Parse(typeof(TID), strName, true);
        protected void _Set(TID tID, TValue tValue)
        {
            // With removal turned off, empty values are stored like any other value.
            if (_bRemoveEmpty && IsEmptyValue(tValue))
            {
                _slstValues.Remove(tID);
            }
            else
            {
                _slstValues[tID] = tValue;
            }
        }
        protected TValue _Get(TID tID, TValue tDefault)
        {
            return _slstValues.TryGetValue(tID, out TValue value) ? value : tDefault;
        }
        protected TValue _Get(TID tID, TValue tDefault, Predicate<TValue> predValidate)
        {
            // The predicate runs only for a present key; a missing key or a rejected value both
            // yield tDefault.
            return _slstValues.TryGetValue(tID, out TValue value) && predValidate.Invoke(value) ? value : tDefault;
        }
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault)
        {
            if (_slstValues.TryGetValue(tID, out TValue value))
            {
                try
                {
                    // A nullable target converts to its underlying type, e.g. TConv int? with
                    // stored "42" gives 42. Any conversion error, such as a null value into a
                    // value type, returns tDefault.
                    return (TConv)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv), _formatProvider);
                }
                catch (Exception)
                {
                }
            }
            return tDefault;
        }
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault, Predicate<TConv> predValidate)
        {
            if (_slstValues.TryGetValue(tID, out TValue value))
            {
                try
                {
                    TConv tConv = (TConv)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv), _formatProvider);
                    // A value that converts but fails the predicate falls back to tDefault, the
                    // same as a conversion error.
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
    }
}
