using System;
using System.Globalization;
using System.Collections.Generic;
using System.Collections;

using WelmeLio.Core.Interfaces;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// General IDValuesBag Mechanism
    /// </summary>
    /// <typeparam name="TID">Enumerated type.</typeparam>
    /// <typeparam name="TValue">Value type.</typeparam>
    public abstract class IDValueBagBase<TID, TValue> : IEnumerable<KeyValuePair<TID, TValue>>,
                                                        ITokenResolver 
    where TID : struct, IConvertible
    {
        /// <summary>
        /// Internal storage for the Values in our set.
        /// </summary>
        private Dictionary<TID, TValue> _dictValues = new Dictionary<TID, TValue>();

        /// <summary>
        /// Used in certain cases to define the default Locale in which to store the bag.
        /// Internally the system is doing ToString instead of ToString CultureInfo.  That is
        /// to make it more like original code where the app would call ToString with a null so
        /// inherits from whatever culture it is in.  We do want it to be specific so if a value
        /// is default it's static accross systems.
        /// </summary>
        private IFormatProvider _formatProvider = CultureInfo.InvariantCulture;
        
        /// <summary>
        /// Hook Default Constructor
        /// </summary>
        protected IDValueBagBase()
        {
            // Only this constructor checks that TID is an enum; the IFormatProvider overload skips
            // the check, and _ParseID then fails for non-enum types.
            if (!typeof(TID).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }
        }

        /// <summary>
        /// Constructor When a specific culture should be used.
        /// </summary>
        /// <example>
        /// For Instance, dates, to be correct, should really be stored with en-US but display per the machines regional settings.
        /// </example>
        protected IDValueBagBase(IFormatProvider formatProvider)
        {
            // A null provider is accepted here, unlike the RegionalInfo setter, and is then passed
            // on to Convert.ChangeType.
            _formatProvider = formatProvider;
        }

        /// <summary>
        /// How many values do we have?
        /// </summary>
        public int Count
        {
            get
            {
                return _dictValues.Count;
            }
        }

        /// <summary>
        /// Get/Set our RegionalInfo.
        /// </summary>
        public IFormatProvider RegionalInfo
        {
            get
            {
                return _formatProvider;
            }
            set
            {
                // Rejects null so that conversions always have a format provider.
                if (value == null)
                {
                    throw new ArgumentNullException("Provider cannot be null.");
                }
                _formatProvider = value;
            }
        }

        /// <summary>
        /// Implementing Enumeration pattern.
        /// </summary>
        /// <returns>Dictionary Enumerator interface</returns>
        public IEnumerator<KeyValuePair<TID, TValue>> GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        /// <summary>
        /// Internal Interface Non-strong implementation.
        /// </summary>
        /// <returns>Dictionary Enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictValues.GetEnumerator();
        }

        /// <summary>
        /// Is key contained in my set?
        /// </summary>
        /// <param name="tID">Key to look for.</param>
        /// <returns>true if found false if not.</returns>
        public bool Contains(TID tID)
        {
            return _dictValues.ContainsKey(tID);
        }

        /// <summary>
        /// If we can convert this into a property, do so, one retunr, not thrown ultimatley.
        /// </summary>
        /// <param name="strName">Token (String).</param>
        /// <returns>null of key not found.</returns>
        public object ResolveTokenValue(string strName)
        {
            try
            {
                TValue tValue;
                // An unknown or badly formed name makes Enum.Parse throw, which is caught, so null
                // is returned. The name is matched without regard to case.
                if (_dictValues.TryGetValue(_ParseID(strName), out tValue))
                {
                    return tValue;
                }
            }
            catch (Exception) { } // no-op (doesn't exist.)

            return null;
        }

        /// <summary>
        ///  Used to convert a string into our key space.
        /// </summary>
        /// <param name="strName">String</param>
        /// <returns>TID</returns>
        protected TID _ParseID(string strName)
        {
            // Enum.Parse also accepts numeric strings, such as "3", even when no member has that
            // value.
            return (TID)Enum.Parse(typeof(TID), strName, true);
        }

        /// <summary>
        /// Set a given ID to a given Value (Mechanism.)
        /// </summary>
        /// <param name="tID">Key for value.</param>
        /// <param name="tValue">Value Object; if null removes key.</param>
        protected void _Set(TID tID, TValue tValue)
        {
            // set value
            if (!object.Equals(tValue, default(TValue)))
            {
                // A value equal to default(TValue) is never stored, so for a value type, setting 0
                // or false removes the key instead.
                _dictValues[tID] = tValue;
            }
            else // remove if same
            {
                _dictValues.Remove(tID);
            }
        }

        /// <summary>
        /// General Get as TValue Mechanism.
        /// </summary>
        /// <param name="tID">ID to retrieve.</param>
        /// <param name="tDefault">Default to use if tID not found.</param>
        /// <returns>Value stored in given key or Default.</returns>
        protected TValue _Get(TID tID, TValue tDefault)
        {
            TValue tValue;
            if (_dictValues.TryGetValue(tID, out tValue))
            {
                return tValue;
            }

            return tDefault;
        }

        /// <summary>
        /// General Get as TValue Mechanism with validation.
        /// </summary>
        /// <param name="tID">ID to retrieve.</param>
        /// <param name="tDefault">Default to use if tID not found.</param>
        /// <param name="predValidate">Predicate to use to validate output.</param>
        /// <returns>Value stored in given key or Default.</returns>
        protected TValue _Get(TID tID, TValue tDefault, Predicate<TValue> predValidate)
        {
            TValue tValue;
            // The predicate is only called for stored values, and a rejected value falls back to
            // tDefault. A null predicate throws when the key is present.
            if (_dictValues.TryGetValue(tID, out tValue) &&
                 predValidate(tValue))
            {
                return tValue;
            }

            return tDefault;
        }

        /// <summary>
        /// General Get converted to TConv.
        /// </summary>
        /// <param name="tID">Key to pull value out of.</param>
        /// <param name="tDefault">Default to return if Key not found or cannot be converted into TConv.</param>
        /// <returns>Value or Default</returns>
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault) 
        {
            TValue tValue;
            if (_dictValues.TryGetValue(tID, out tValue))
            {
                try
                {
                    // Convert uses the bag's format provider, which is InvariantCulture by
                    // default, so "1.5" converts the same way on every machine.
                    return (TConv)Convert.ChangeType(tValue, Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv), _formatProvider);
                }
                catch (Exception) { }
            }

            // Default to return
            return tDefault;
        }

        /// <summary>
        /// Returns tDefault when the key is missing, the conversion fails or the predicate rejects
        /// the value; an exception thrown inside the predicate is swallowed as well.
        /// </summary>
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault, Predicate<TConv> predValidate)
        {
            TValue tValue;
            if (_dictValues.TryGetValue(tID, out tValue))
            {
                try
                {
                    TConv retConv = (TConv)Convert.ChangeType(tValue, Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv), _formatProvider);

                    if (predValidate(retConv))
                    {
                        return retConv;
                    }
                }
                catch (Exception) { }
            }

            // Default to return
            return tDefault;
        }
    }
}
