/*
 * A dictionary-backed bag of typed values keyed by an IConvertible id, which also answers name
 * lookups as an ITokenResolver. Writes go through _Set, which, when bRemoveEmpty is set, deletes
 * the key instead of storing an empty value; subclasses decide what empty means through EmptyValue
 * and IsEmptyValue. A missing key reads as a caller default or as EmptyValue. The generic GetValue
 * converts a stored value with Convert.ChangeType under the bag's format provider and falls back
 * to the default when conversion fails. Token lookups parse the name as an enum member of TID.
 */
using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    public abstract class ValueBagBase<TID, TValue> : IValueBag<TID, TValue>, ITokenResolver where TID : IConvertible
    {
        /// <summary>
        /// The initialiser is replaced in the main constructor, which every other constructor
        /// chains to.
        /// </summary>
        private readonly bool _bRemoveEmpty = true;
        private readonly Dictionary<TID, TValue> _dictValues;

        /// <summary>
        /// Used by ChangeType conversions. It is not null after construction, because the
        /// constructor falls back to the invariant culture and the setter rejects null.
        /// </summary>
        private IFormatProvider _formatProvider;

        protected ValueBagBase(bool bRemoveEmpty)
            : this(bRemoveEmpty, null, null, null)
        {
        }

        protected ValueBagBase(bool bRemoveEmpty, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
            : this(bRemoveEmpty, null, null, enumSource)
        {
        }

        protected ValueBagBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer)
            : this(bRemoveEmpty, equalityComparer, null, null)
        {
        }

        protected ValueBagBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer,
            IEnumerable<KeyValuePair<TID, TValue>> enumSource)
            : this(bRemoveEmpty, equalityComparer, null, enumSource)
        {
        }

        protected ValueBagBase(bool bRemoveEmpty, IFormatProvider formatProvider)
            : this(bRemoveEmpty, null, formatProvider, null)
        {
        }

        protected ValueBagBase(bool bRemoveEmpty, IFormatProvider formatProvider,
            IEnumerable<KeyValuePair<TID, TValue>> enumSource)
            : this(bRemoveEmpty, null, formatProvider, enumSource)
        {
        }

        protected ValueBagBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer,
            IFormatProvider formatProvider, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
        {
            _bRemoveEmpty = bRemoveEmpty;
            // With no comparer the dictionary uses TID's default equality, which for strings is
            // case-sensitive ordinal matching.
            if (equalityComparer != null)
                _dictValues = new Dictionary<TID, TValue>(equalityComparer);
            else
                _dictValues = new Dictionary<TID, TValue>();

            // Seed pairs are copied by direct assignment, so bRemoveEmpty is not applied and empty
            // values from the source are kept; a later duplicate key overwrites an earlier one.
            if (enumSource != null)
                foreach (KeyValuePair<TID, TValue> addPair in enumSource)
                    _dictValues[addPair.Key] = addPair.Value;

            _formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }

        #region IValueBag members

        #region Properties

        public int Count
        {
            get { return _dictValues.Count; }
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
            // A missing key reads as EmptyValue, which subclasses may override; NameValueStringBag
            // returns string.Empty.
            get { return _Get(tID, EmptyValue); }
        }

        #endregion Properties

        public IEnumerator<KeyValuePair<TID, TValue>> GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        public void SetValue(TID tID, TValue tValue)
        {
            _Set(tID, tValue);
        }

        public void SetValueIfMissing(TID tID, TValue tValue)
        {
            TValue tExisting;
            bool blnValueMissing = true;

            // When bRemoveEmpty is set, an empty value is not stored here; unlike _Set, it also
            // leaves any existing entry in place.
            if (_bRemoveEmpty && IsEmptyValue(tValue))
                return;

            // A key that already holds an empty value counts as missing and is replaced. Example:
            // a stored "" in a string bag is overwritten by "x".
            if (_dictValues.TryGetValue(tID, out tExisting))
                blnValueMissing = IsEmptyValue(tExisting);

            if (blnValueMissing)
                _dictValues[tID] = tValue;
        }

        public TValue GetValue(TID tID, TValue tDefault)
        {
            return _Get(tID, tDefault);
        }

        /// <summary>
        /// Converts the stored value to TConv through ChangeType. Example: a stored string "42"
        /// read with default 0 returns 42, and "abc" returns 0.
        /// </summary>
        public TConv GetValue<TConv>(TID tID, TConv tDefault)
        {
            return _GetAs(tID, tDefault);
        }

        public void Remove(TID tID)
        {
            _dictValues.Remove(tID);
        }

        public void Clear()
        {
            _dictValues.Clear();
        }

        public bool Contains(TID tID)
        {
            return _dictValues.ContainsKey(tID);
        }

        #endregion IValueBag members

        #region ITokenResolver Members

        /// <summary>
        /// The name is parsed as a case-insensitive member name of enum TID. If TID is not an enum,
        /// such as string, Enum.Parse throws and the catch makes the lookup return null. A parsed
        /// name with no entry also gives null.
        /// </summary>
        public object ResolveTokenValue(string strName)
        {
            try
            {
                TValue tValue;
                if (_dictValues.TryGetValue(_ParseID(strName), out tValue))
                    return tValue;
            }
            catch (Exception)    //don't crash on parse failure - just ignore
            {
            }

            return null;
        }

        /// <summary>
        /// Keys are rendered with the invariant culture, and a null filter lists every key. The
        /// sequence is lazy, so changing the dictionary while it is enumerated throws.
        /// </summary>
        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            foreach (KeyValuePair<TID, TValue> kvp in _dictValues)
            {
                string strIdentifier = kvp.Key.ToString(CultureInfo.InvariantCulture);
                if (predicateFilter == null || predicateFilter(strIdentifier))
                    yield return strIdentifier;
            }
        }

        #endregion ITokenResolver Members

        protected virtual TValue EmptyValue
        {
            get { return default(TValue); }
        }

        /// <summary>
        /// The default empty test is equality with default(TValue): null for reference types, zero
        /// for numbers.
        /// </summary>
        protected virtual bool IsEmptyValue(TValue tValue)
        {
            return Equals(tValue, default(TValue));
        }

        protected TID _ParseID(string strName)
        {
            // The parsed enum value is cast through object to TID, which succeeds only when TID is
            // that enum type.
            return (TID)Enum.Parse(typeof(TID), strName, true);
        }

        protected void _Set(TID tID, TValue tValue)
        {
            // Example: with bRemoveEmpty set and an int TValue, SetValue(k, 0) removes k rather
            // than storing 0.
            if (_bRemoveEmpty && IsEmptyValue(tValue))
                _dictValues.Remove(tID);
            else
                _dictValues[tID] = tValue;
        }

        protected TValue _Get(TID tID, TValue tDefault)
        {
            TValue tValue;
            if (_dictValues.TryGetValue(tID, out tValue))
                return tValue;

            return tDefault;
        }

        /// <summary>
        /// A stored value that fails predValidate is treated like a missing one.
        /// </summary>
        protected TValue _Get(TID tID, TValue tDefault, Predicate<TValue> predValidate)
        {
            TValue tValue;
            if (_dictValues.TryGetValue(tID, out tValue))
                if (predValidate(tValue))
                    return tValue;

            return tDefault;
        }

        protected TConv _GetAs<TConv>(TID tID, TConv tDefault)
        {
            TValue tValue;
            if (_dictValues.TryGetValue(tID, out tValue))
                return ChangeType(tValue, tDefault);

            return tDefault;
        }

        protected TConv _GetAs<TConv>(TID tID, TConv tDefault, Predicate<TConv> predValidate)
        {
            TValue tValue;
            if (_dictValues.TryGetValue(tID, out tValue))
            {
                TConv tConv = ChangeType(tValue, tDefault);
                if (predValidate(tConv))
                    return tConv;
            }

            return tDefault;
        }

        /// <summary>
        /// The order of checks matters. Default values short-circuit first, then values already of
        /// type TConv are returned unconverted, then Nullable targets are converted to their
        /// underlying type, because Convert.ChangeType cannot target Nullable&lt;T&gt; directly.
        /// </summary>
        private TConv ChangeType<TConv>(TValue tValue, TConv tDefault)
        {
            Type convType = typeof(TConv);

            //ignore the default value
            if (Equals(tValue, default(TValue)))
                return tDefault;

            if (tValue is TConv)
                return (TConv)(object)tValue;

            try
            {
                Type tUnderType = Nullable.GetUnderlyingType(convType);
                if (tUnderType != null)
                    return (TConv)Convert.ChangeType(tValue, tUnderType, _formatProvider);

                return (TConv)Convert.ChangeType(tValue, convType, _formatProvider);
            }
            catch (Exception) { }

            return tDefault;
        }
    }
}
