using WelmeLio.Core.Text.Collections.ValueBag.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace WelmeLio.Core.Text.Collections.ValueBag {

    /// <summary>
    /// Dictionary-backed bag. With bRemoveEmpty set, storing an empty value through _Set deletes
    /// the key instead. Keys must be IConvertible so that ListTokenNames can format them.
    /// </summary>
    public abstract class
    ValueBagBase<TID, TValue>
        : IValueBag<TID, TValue>,
        IEnumerable<KeyValuePair<TID, TValue>>,
        IEnumerable,
        ITokenResolver
        where TID : IConvertible
    {
        #region === Constructors ==================================
        
        protected
        ValueBagBase(
            bool bRemoveEmpty
            )
            : this(bRemoveEmpty, null, null, null)
        {
        }
        

        protected
        ValueBagBase(
            bool bRemoveEmpty,
            IEnumerable<KeyValuePair<TID, TValue>> enumSource
            )
            : this(bRemoveEmpty, null, null, enumSource)
        {
        }
        

        protected
        ValueBagBase(
            bool bRemoveEmpty,
            IEqualityComparer<TID> equalityComparer
            )
            : this(bRemoveEmpty, equalityComparer, null, null)
        {
        }
        

        protected
        ValueBagBase(
            bool bRemoveEmpty,
            IEqualityComparer<TID> equalityComparer,
            IEnumerable<KeyValuePair<TID, TValue>> enumSource
            )
            : this(bRemoveEmpty, equalityComparer, null, enumSource)
        {
        }
        

        protected
        ValueBagBase(
            bool bRemoveEmpty,
            IFormatProvider formatProvider
            )
            : this(bRemoveEmpty, null, formatProvider, null)
        {
        }
        

        protected
        ValueBagBase(
            bool bRemoveEmpty,
            IFormatProvider formatProvider,
            IEnumerable<KeyValuePair<TID, TValue>> enumSource
            )
            : this(bRemoveEmpty, null, formatProvider, enumSource)
        {
        }
        

        /// <summary>
        /// Every constructor ends here. A null comparer means default key equality, and a null
        /// provider means the invariant culture.
        /// </summary>
        protected
        ValueBagBase(
                bool bRemoveEmpty,
                IEqualityComparer<TID> equalityComparer,
                IFormatProvider formatProvider,
                IEnumerable<KeyValuePair<TID, TValue>> enumSource
                )
        {
            _bRemoveEmpty = bRemoveEmpty;

            if (equalityComparer != null)
                _dictValues = new Dictionary<TID, TValue>(equalityComparer);
            else
                _dictValues = new Dictionary<TID, TValue>();

            // Copied pairs go in directly, without the empty check that _Set applies. If a key
            // repeats, the last value wins.
            if (enumSource != null)
                foreach (var item in enumSource)
                {
                    _dictValues[item.Key] = item.Value;
                }

            _formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }
        #endregion



        #region --[ Properties ]-------------------------------------
        public int
        Count
        {
            get
            {
                return _dictValues.Count;
            }
        }


        public IFormatProvider
        RegionalInfo
        {
            get
            {
                return _formatProvider;
            }
            set
            {
                // The provider is never null, because every conversion in ChangeType uses it.
                if (value == null)
                    throw new ArgumentNullException("Provider cannot be null.");

                _formatProvider = value;
            }
        }
        #endregion



        #region --[ Indexers ]---------------------------------------
        public TValue
        this[TID tID]
        {
            // A missing key reads as EmptyValue rather than throwing.
            get
            {
                return _Get(tID, EmptyValue);
            }
            set
            {
                _Set(tID, value);
            }
        }
        #endregion



        #region === IEnumerable<T> Interface implementation =======
        /// <see cref="IEnumerable{T}" />
        public IEnumerator<KeyValuePair<TID, TValue>>
        GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        /// <see cref="IEnumerable" />
        IEnumerator
        IEnumerable.GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }
        #endregion



        #region --[ IValueBag Implementation ]------------------------
        /// <summary>
        /// Stores the specified value associated with the given ID.
        /// </summary>
        /// <param name="tID">The ID associated with the value.</param>
        /// <param name="tValue">The value to be associated with the ID.</param>
        public
        void
        SetValue(
            TID tID,
            TValue tValue
            )
        {
            _Set(tID, tValue);
        }
        
        
        /// <summary>
        /// Stores the specified value associated with the given ID if the ID is currently missing from the underlying list.
        /// </summary>
        /// <param name="tID">The ID associated with the value.</param>
        /// <param name="tValue">The value to be associated with the ID.</param>
        public
        void
        SetValueIfMissing(
            TID tID,
            TValue tValue
            )
        {
            TValue tOldValue;
            bool bStore = true;

            // With empty removal on, an empty value is simply ignored here. It never deletes an
            // existing entry, unlike _Set.
            if (_bRemoveEmpty && IsEmptyValue(tValue))
                return;

            // Overwrites only when the key is absent or currently holds an empty value.
            if (_dictValues.TryGetValue(tID, out tOldValue))
                bStore = IsEmptyValue(tOldValue);

            if (bStore)
                _dictValues[tID] = tValue;
        }
        
        
        /// <summary>
        /// Returns the value associated with the given ID.
        /// </summary>
        /// <param name="tID">The ID of the desired value.</param>
        /// <param name="tDefault">The value to return if the ID is not found.</param>
        /// <returns>The value associated with the given ID, if one exists, otherwise the default value.</returns>
        public TValue
        GetValue(
            TID tID,
            TValue tDefault
            )
        {
            return _Get(tID, tDefault);
        }


        /// <summary>
        /// Converts the stored value through ChangeType. A missing key, a default stored value or a
        /// failed conversion all give tDefault.
        /// </summary>
        public TConv
        GetValue<TConv>(
            TID tID,
            TConv tDefault
            )
        {
            return _GetAs<TConv>(tID, tDefault);
        }
        
        
        /// <summary>
        /// Removes the given ID and its associated value from the underlying list.
        /// </summary>
        /// <param name="tID">The ID to be removed.</param>
        public void
        Remove(
            TID tID
            )
        {
            _dictValues.Remove(tID);
        }
        
        
        /// <summary>
        /// Removes all ID/value pairs from the list.
        /// </summary>
        public void
        Clear()
        {
            _dictValues.Clear();
        }
        
        
        /// <summary>
        /// Determines if the given ID is currently stored in the underlying list.
        /// </summary>
        /// <param name="tID">The ID to be checked.</param>
        /// <returns>True if the ID is stored within the underlying list, false otherwise.</returns>
        public bool
        Contains(
            TID tID
            )
        {
            return _dictValues.ContainsKey(tID);
        }
        #endregion



        #region --[ ITokenResolver Implementation ]------------------------
        /// <see cref="ITokenResolver"/>
        public object
        ResolveTokenValue(
            string strName
            )
        {
            TValue tValue;

            // Names are parsed into keys with _ParseID. Any parse exception or an absent key gives
            // null.
            try
            {
                if (_dictValues.TryGetValue(_ParseID(strName), out tValue))
                    return tValue;
            }
            catch (Exception)
            { }

            return null;
        }

        /// <see cref="ITokenResolver"/>
        public IEnumerable<string>
        ListTokenNames(
            Predicate<string> predicateFilter
            )
        {
            foreach (var kvp in _dictValues)
            {
                // Keys are formatted with the invariant culture, and a null filter lists every
                // key. Names are produced lazily from the live dictionary, so changing the bag
                // mid-enumeration throws.
                string strName = kvp.Key.ToString(CultureInfo.InvariantCulture);

                if (predicateFilter == null || predicateFilter(strName))
                    yield return strName;
            }
        }
        #endregion



        #region === Virtual Methods ===============================
        protected virtual TValue
        EmptyValue
        {
            get { return default(TValue); }
        }


        /// <summary>
        /// An empty value by default means one equal to default(TValue): null for reference types,
        /// zero or false for value types. So with removal on, storing 0 in an int bag deletes the
        /// key.
        /// </summary>
        protected virtual bool
        IsEmptyValue(
            TValue tValue
            )
        {
            return object.Equals(tValue, default(TValue));
        }
        #endregion
        

        #region --[ Protected Methods ]-------------------------------
        protected TID
        _ParseID( string strName )
        {
            // Parses the name as an enum member, ignoring case. Enum.Parse throws for an unknown
            // name or a non-enum type, which ResolveTokenValue catches.
            return (TID)Enum.Parse(typeof(TID), strName, true);
        }


        protected void
        _Set(
            TID tID,
            TValue tValue
            )
        {
            if (_bRemoveEmpty && IsEmptyValue(tValue))
            {
                // Removing an absent key is harmless, so clearing a missing entry needs no check.
                _dictValues.Remove(tID);
                return;
            }

            _dictValues[tID] = tValue;
        }
        #endregion

        #region --[ Internal Methods ]-------------------------------
        protected TValue
        _Get(
            TID tID,
            TValue tDefault
            )
        {
            TValue tValue;

            if (_dictValues.TryGetValue(tID, out tValue))
                return tValue;

            return tDefault;
        }


        protected TValue
        _Get(
            TID tID,
            TValue tDefault,
            Predicate<TValue> predValidate
            )
        {
            TValue tValue;

            // A stored value that fails predValidate gives tDefault, exactly as a missing key
            // does.
            if (_dictValues.TryGetValue(tID, out tValue))
                if (predValidate.Invoke(tValue))
                    return tValue;

            return tDefault;
        }


        /// <summary>
        /// Returns the value associated with the given ID.
        /// </summary>
        /// <param name="tID">The ID of the desired value.</param>
        /// <param name="tDefault">The value to return if the ID is not found.</param>
        /// <returns>The value associated with the given ID, if one exists, otherwise the default value.</returns>
        protected TConv
        _GetAs<TConv>(
            TID tID,
            TConv tDefault
            )
        {
            TValue tValue;

            if (_dictValues.TryGetValue(tID, out tValue))
            {
                return ChangeType<TConv>(tValue, tDefault);
            }

            return tDefault;
        }


        protected TConv
        _GetAs<TConv>(
            TID tID,
            TConv tDefault,
            Predicate<TConv> predValidate
            )
        {
            TValue tValue;

            if (_dictValues.TryGetValue(tID, out tValue))
            {
                TConv tConv = ChangeType<TConv>(tValue, tDefault);
                if (predValidate.Invoke(tConv))
                    return tConv;
            }

            return tDefault;
        }


        private TConv
        ChangeType<TConv>(
            TValue tValue,
            TConv tDefault
            )
        {
            // A default stored value, such as null or 0, gives tDefault before any conversion is
            // tried.
            if (object.Equals(tValue, default(TValue)))
                return tDefault;

            Type typeConv = typeof(TConv);

            // A value already of the requested type is returned as is, without using the provider.
            if (tValue is TConv tConv)
                return tConv;

            // Any conversion failure, such as a bad format, an overflow or a non-convertible
            // value, gives tDefault.
            try
            {
                // Nullable targets convert to their underlying type, since Convert.ChangeType
                // cannot produce Nullable<T>. Stored "42" requested as int? gives 42.
                Type typeUnderlying = Nullable.GetUnderlyingType(typeConv);

                if (typeUnderlying != null)
                    return (TConv)Convert.ChangeType(tValue, typeUnderlying, _formatProvider);
                else
                    return (TConv)Convert.ChangeType(tValue, typeConv, _formatProvider);
            }
            catch (Exception)
            { }

            return tDefault;
        }
        #endregion


        #region --[ Private Data ]-----------------------------------
        private readonly bool _bRemoveEmpty = true;
        private readonly Dictionary<TID, TValue> _dictValues;
        private IFormatProvider _formatProvider;
        #endregion
    }

}
