/*
 * Two cooperating pieces share this code. The first is a list-backed bag of ID/value pairs, keyed
 * by IConvertible IDs, which can drop "empty" values, convert stored values to other types and
 * resolve enum-named tokens. The second is a reflection-based accessor cache. ObjectAccessorCache
 * lazily builds and stores one ObjectAccessor per type, one container accessor per container type,
 * and resolved type names, all under one lock. Each ObjectAccessor, when built, reads the cache's
 * IgnoreCase flag and its AttributeIgnoreCollection to decide which members to expose. Changing
 * either one calls ClearAccessors, so object accessors are rebuilt with the new settings on the
 * next request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using System.Text;
using System.Collections;
using System.Globalization;
using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;
using System.Reflection;


namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    /// <summary>
    /// Pairs are kept in insertion order in a plain list, and every lookup is a linear scan using
    /// the configured ID comparer. Derived classes can redefine what counts as an empty value
    /// through EmptyValue and IsEmptyValue, which drive removal on set and fallback to defaults on
    /// get.
    /// </summary>
    public abstract class ValueListBase<TID, TValue>: IValueBag<TID, TValue>, ITokenResolver
        where TID : IConvertible
    {
        private readonly bool _bRemoveEmpty = true;

        private readonly List<KeyValuePair<TID, TValue>> _lstValues;
        private readonly IEqualityComparer<TID> _equalityComparer;
        private IFormatProvider _formatProvider;

        protected ValueListBase(bool bRemoveEmpty)
            :this (bRemoveEmpty, null, null, null)
        {
        }

        protected ValueListBase(bool bRemoveEmpty, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
            :this (bRemoveEmpty, null, null, enumSource)
        {
        }

        protected ValueListBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer)
            :this (bRemoveEmpty, equalityComparer, null, null)
        {
        }

        protected ValueListBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
            :this (bRemoveEmpty, equalityComparer, null, enumSource)
        {
        }

        protected ValueListBase(bool bRemoveEmpty, IFormatProvider formatProvider)
            :this (bRemoveEmpty, null, formatProvider, null)
        {
        }

        protected ValueListBase(bool bRemoveEmpty, IFormatProvider formatProvider, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
            :this (bRemoveEmpty, null, formatProvider, enumSource)
        {
        }

        /// <summary>
        /// Every other constructor chains here with nulls for the parts it omits. A null comparer
        /// becomes EqualityComparer&lt;TID&gt;.Default and a null format provider becomes the
        /// invariant culture.
        /// </summary>
        protected ValueListBase(bool bRemoveEmpty, IEqualityComparer<TID> equalityComparer, IFormatProvider formatProvider, IEnumerable<KeyValuePair<TID, TValue>> enumSource)
        {
            _bRemoveEmpty = bRemoveEmpty;
            if (enumSource != null)
            {
                // Source pairs are copied as given, so duplicate IDs in the source stay as
                // separate entries. Lookups then see only the first of them, while _Set updates
                // all of them and _Remove deletes all of them.
                _lstValues = new List<KeyValuePair<TID, TValue>>(enumSource);
            }
            else
            {
                _lstValues = new List<KeyValuePair<TID, TValue>>();
            }
            _equalityComparer = equalityComparer ?? EqualityComparer<TID>.Default;
            _formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
        }

        public int Count
        {
            get { return _lstValues.Count; }
        }

        /// <summary>
        /// This provider is used only by the typed conversions in _GetAs, not by ListTokenNames,
        /// which always formats IDs with the invariant culture.
        /// </summary>
        public IFormatProvider RegionalInfo
        {
            get { return _formatProvider; }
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
            // A missing ID and a stored empty value give the same result here, namely EmptyValue.
            get { return _Get(tID, EmptyValue); }
            set { _Set(tID, value); }
        }

        public IEnumerator<KeyValuePair<TID, TValue>> GetEnumerator()
        {
            return _lstValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstValues.GetEnumerator();
        }


        /// <summary>
        /// This goes through _Set, so when the bag was built with bRemoveEmpty set, assigning an
        /// empty value deletes the ID instead of storing it.
        /// </summary>
        public void SetValue(TID tID, TValue tValue)
        {
            _Set(tID, tValue);
        }

        /// <summary>
        /// Unlike SetValue, an empty value here removes the ID even when the bag was built without
        /// bRemoveEmpty.
        /// </summary>
        public void SetRemoveValue(TID tID, TValue tValue)
        {
            if (IsEmptyValue(tValue))
            {
                _Remove(tID);
                return;
            }

            _Set(tID, tValue);
        }


        public TValue GetValue(TID tID, TValue tDefault)
        {
            return _Get(tID, tDefault);
        }


        /// <summary>
        /// The stored value is converted with Convert.ChangeType and RegionalInfo. Any conversion
        /// failure is swallowed and returns tDefault, as does a missing ID.
        /// </summary>
        public TConv GetValue<TConv>(TID tID, TConv tDefault)
        {
            return _GetAs(tID, tDefault);
        }


        public void Remove(TID tID)
        {
            _Remove(tID);
        }


        public void Remove(IEnumerable<TID> enumID)
        {
            foreach (TID tID in enumID)
            {
                _Remove(tID);
            }
        }

        /// <summary>
        /// Keeps only entries whose ID appears in enumID, using the bag's own comparer for
        /// matching. The index advances only when an entry is kept, because RemoveAt shifts the
        /// next entry into the current slot. For example, with IDs [A, B, C] and keep {C}: A is
        /// removed (list becomes [B, C]), B is removed (list becomes [C]), then C is kept and the
        /// loop ends.
        /// </summary>
        public void RemoveExcept(IEnumerable<TID> enumID)
        {
            HashSet<TID> hsIDs = new HashSet<TID>(enumID, _equalityComparer);

            int iIndex = 0;
            while (iIndex < _lstValues.Count)
            {
                KeyValuePair<TID, TValue> kvpValue = _lstValues[iIndex];
                if (hsIDs.Contains(kvpValue.Key))
                {
                    iIndex++;
                    continue;
                }
                _lstValues.RemoveAt(iIndex);
            }
        }

        public void Clear()
        {
            _lstValues.Clear();
        }

        public bool Contains(TID tID)
        {
            return _IndexOf(tID) != -1;
        }


        /// <summary>
        /// Only the first entry with a matching ID is passed to funcTest. A null funcTest reduces
        /// this to a plain Contains.
        /// </summary>
        public bool Contains(TID tID, Func<TValue, bool> funcTest)
        {
            int iIndex = _IndexOf(tID);
            if (iIndex != -1)
            {
                if (funcTest == null)
                {
                    return true;
                }
                if (funcTest(_lstValues[iIndex].Value))
                {
                    return true;
                }
            }

            return false;
        }


        public bool ContainsAny(IEnumerable<TID> enumID)
        {
            return ContainsAny(enumID, null); 
        }

        /// <summary>
        /// Entries are scanned in list order, and the first entry whose ID is in the set and passes
        /// funcTest (or any entry in the set when funcTest is null) ends the search with true.
        /// </summary>
        public bool ContainsAny(IEnumerable<TID> enumID, Func<TValue, bool> funcTest)
        {
            HashSet<TID> hsIDs = new HashSet<TID>(enumID, _equalityComparer);

            for (int iIndex = 0; iIndex < _lstValues.Count; iIndex++)
            {
                var kvpValue = _lstValues[iIndex];
                if (hsIDs.Contains(kvpValue.Key))
                {
                    if (funcTest == null)
                    {
                        return true;
                    }
                    if (funcTest(kvpValue.Value))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// The token name is parsed case-insensitively as an enum member of TID. If TID is not an
        /// enum, or the name matches no member, Enum.Parse throws and null is returned. A name that
        /// parses but is absent from the bag returns default(TValue) boxed, so for an int bag the
        /// result is 0 rather than null.
        /// </summary>
        public object ResolveTokenValue(string strName)
        {
            try
            {
                return _Get(_ParseID(strName), default(TValue));
            }
            catch(Exception exError)
            {
            }

            return null;
        }

        /// <summary>
        /// The filter runs lazily over the live list, so the result reflects the list at the time
        /// it is enumerated, not when this method is called.
        /// </summary>
        public IEnumerable<KeyValuePair<TID, TValue>> FilterByID(Func<TID, bool> funcFilter)
        {
            return _lstValues.Where(dictValue => funcFilter(dictValue.Key));
        }

        /// <summary>
        /// Each ID is formatted with the invariant culture through IConvertible. A null predicate
        /// yields every name. Because this is an iterator over the live list, changing the bag
        /// during enumeration makes the list enumerator throw.
        /// </summary>
        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            foreach (var kvpValue in _lstValues)
            {
                string strItem = kvpValue.Key.ToString(CultureInfo.InvariantCulture);
                if (predicateFilter == null || predicateFilter(strItem))
                {
                    yield return strItem;
                }
            }
        }

        public IEnumerable<TID> Tokens()
        {
            return _lstValues.Select(o => o.Key);
        }

        protected virtual TValue EmptyValue
        {
            get { return default(TValue); }
        }

        /// <summary>
        /// The default test treats default(TValue) as empty: null for reference types, and 0 or
        /// false and the like for value types. Overrides change removal and default-fallback
        /// behaviour throughout the class.
        /// </summary>
        protected virtual bool IsEmptyValue(TValue tValue)
        {
            return object.Equals(tValue, default(TValue));
        }

        /// <summary>
        /// This works only when TID is an enum type. For any other TID, Enum.Parse throws
        /// ArgumentException.
        /// </summary>
        protected TID _ParseID(string strName)
        {
            return (TID) Enum.Parse(typeof(TID), strName, true);
        }


        /// <summary>
        /// The loop does not stop at the first match, so every entry carrying this ID is
        /// overwritten, keeping duplicates consistent. A new pair is appended only when none
        /// matched, which preserves the order of existing IDs.
        /// </summary>
        protected void _Set(TID tID, TValue tValue)
        {
            if (_bRemoveEmpty && IsEmptyValue(tValue))
            {
                _Remove(tID);
                return;
            }

            bool bFound = false;
            for (int iIndex = 0; iIndex < _lstValues.Count; iIndex++)
            {
                KeyValuePair<TID, TValue> kvpValue = _lstValues[iIndex];
                if (_equalityComparer.Equals(kvpValue.Key, tID))
                {
                    _lstValues[iIndex] = new KeyValuePair<TID, TValue>(tID, tValue);
                    bFound = true;
                }
            }

            if (!bFound)
            {
                _lstValues.Add(new KeyValuePair<TID, TValue>(tID, tValue));
            }
        }


        /// <summary>
        /// Removes every entry with a matching ID. The index is not advanced after RemoveAt,
        /// because the following entry has moved into the current position.
        /// </summary>
        protected void _Remove(TID tID)
        {
            int iIndex = 0;
            while (iIndex < _lstValues.Count)
            {
                if (_equalityComparer.Equals(_lstValues[iIndex].Key, tID))
                {
                    _lstValues.RemoveAt(iIndex);
                    continue;
                }
                iIndex++;
            }
        }


        /// <summary>
        /// A found value that is itself empty is treated like a missing one. For example, in an int
        /// bag built without bRemoveEmpty that stores 0 for an ID, _Get(id, 5) returns 5.
        /// </summary>
        protected TValue _Get(TID tID, TValue tDefault)
        {
            int iIndex = _IndexOf(tID);
            TValue objValue = default(TValue);
            if (iIndex != -1)
            {
                objValue = _lstValues[iIndex].Value;
            }

            if (!IsEmptyValue(objValue))
            {
                return objValue;
            }

            return tDefault;
        }


        /// <summary>
        /// Matches on value rather than ID: the first stored value accepted by the predicate is
        /// returned, with the same empty-to-default rule as the ID overload.
        /// </summary>
        protected TValue _Get(Predicate<TValue> predValidate, TValue tDefault)
        {
            int iIndex = _IndexOf(predValidate);
            TValue objValue = default(TValue);
            if (iIndex != -1)
            {
                objValue = _lstValues[iIndex].Value;
            }

            if (!IsEmptyValue(objValue))
            {
                return objValue;
            }

            return tDefault;
        }


        /// <summary>
        /// Nullable targets are converted to their underlying type, because Convert.ChangeType
        /// cannot target Nullable&lt;T&gt; directly. For example, a stored string "42" requested as
        /// int? is converted to int 42 and then cast to int?. No empty check is applied here, so a
        /// stored empty value is still converted.
        /// </summary>
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault)
        {
            int iIndex = _IndexOf(tID);
            if (iIndex != -1)
            {
                try
                {
                    Type typAs = Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv);
                    KeyValuePair<TID, TValue> kvpCurrent = _lstValues[iIndex];
                    return (TConv) Convert.ChangeType(kvpCurrent.Value, typAs, _formatProvider);
                }
                catch (Exception exError)
                {
                }
            }

            return tDefault;
        }

        /// <summary>
        /// The converted value must also pass predValidate. A value that converts but fails
        /// validation falls back to tDefault just like a failed conversion, and a throwing
        /// predicate is swallowed by the same catch.
        /// </summary>
        protected TConv _GetAs<TConv>(TID tID, TConv tDefault, Predicate<TConv> predValidate)
        {
            int iIndex = _IndexOf(tID);
            if (iIndex != -1)
            {
                try
                {
                    Type typAs = Nullable.GetUnderlyingType(typeof(TConv)) ?? typeof(TConv);
                    TConv tConv = (TConv)Convert.ChangeType(_lstValues[iIndex].Value, typAs, _formatProvider);
                    if (predValidate(tConv))
                    {
                        return tConv;
                    }
                }
                catch (Exception exError)
                {
                }
            }

            return tDefault;
        }


        /// <summary>
        /// Returns the first matching position or -1, so with duplicate IDs only the earliest entry
        /// is visible to lookups.
        /// </summary>
        private int _IndexOf(TID tID)
        {
            for (int iIndex = 0; iIndex < _lstValues.Count; iIndex++)
            {
                if (_equalityComparer.Equals(_lstValues[iIndex].Key, tID))
                {
                    return iIndex;
                }
            }
            return -1;
        }


        private int _IndexOf(Predicate<TValue> predValidate)
        {
            for (int iIndex = 0; iIndex < _lstValues.Count; iIndex++)
            {
                if (predValidate(_lstValues[iIndex].Value))
                {
                    return iIndex;
                }
            }
            return -1;
        }
    }
}



namespace WelmeLio.Core.Text.Serialisation.Accessor
{
    /// <summary>
    /// The set of attribute types whose presence on a member excludes that member from
    /// ObjectAccessor. Any real change empties the owning cache's object accessors so they are
    /// rebuilt under the new rules.
    /// </summary>
    public class AttributeIgnoreCollection : IEnumerable<Type>
    {
        private readonly HashSet<Type> _hsAttributes = new HashSet<Type>();
        private readonly ObjectAccessorCache _accessorCache;
        /// <summary>
        /// A cached list built from the set. It is set to null on every change and rebuilt on the
        /// next enumeration. Because a change replaces the list rather than editing it, an
        /// enumeration already in progress keeps walking the old list unaffected.
        /// </summary>
        private List<Type> _lsTypes;
        private readonly object _syncLock = new object();

        internal AttributeIgnoreCollection(ObjectAccessorCache accessorCache)
        {
            _accessorCache = accessorCache;
        }

        /// <summary>
        /// The snapshot is taken under the lock but enumerated outside it. This is consistent only
        /// because the snapshot list is never modified after it is built.
        /// </summary>
        public IEnumerator<Type> GetEnumerator()
        {
            List<Type> lsTypes;
            lock (_syncLock)
            {
                if (_lsTypes == null)
                {
                    _lsTypes = _hsAttributes.ToList();
                }
                lsTypes = _lsTypes;
            }

            return lsTypes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            List<Type> lsTypes;
            lock (_syncLock)
            {
                if (_lsTypes == null)
                {
                    _lsTypes = _hsAttributes.ToList();
                }
                lsTypes = _lsTypes;
            }

            return lsTypes.GetEnumerator();
        }


        /// <summary>
        /// Types that do not derive from Attribute, and types already present, are rejected with
        /// false and cause no cache clearing.
        /// </summary>
        public bool AddAttribute(Type typObject)
        {
            bool bResult = false;
            lock (_syncLock)
            {
                if (typeof(Attribute).IsAssignableFrom(typObject))
                {
                    if (_hsAttributes.Add(typObject))
                    {
                        _lsTypes = null;
                        bResult = true;
                    }
                }
            }

            if (bResult)
            {
                // The cache is cleared after this collection's lock is released, so this lock is
                // never held while the cache's lock is taken.
                _accessorCache.ClearAccessors();
            }
            return bResult;
        }


        public bool RemoveAttribute(Type typObject)
        {
            bool bResult = false;
            lock (_syncLock)
            {
                if (_hsAttributes.Remove(typObject))
                {
                    _lsTypes = null;
                    bResult = true;
                }
            }

            if (bResult)
            {
                _accessorCache.ClearAccessors();
            }
            return bResult;
        }


        public bool HasAttribute(Type typObject)
        {
            lock (_syncLock)
            {
                return _hsAttributes.Contains(typObject);
            }
        }

        /// <summary>
        /// Accessors are cleared only when at least one attribute was present, because clearing an
        /// already empty set does not change how members are filtered.
        /// </summary>
        public void Clear()
        {
            bool bClear = false;
            lock (_syncLock)
            {
                bClear = (_hsAttributes.Count > 0);
                _hsAttributes.Clear();
                _lsTypes = null;
            }

            if (bClear)
            {
                _accessorCache.ClearAccessors();
            }
        }
    }
}


namespace WelmeLio.Core.Text.Serialisation.Accessor
{
    /// <summary>
    /// Exposes the non-indexed, non-ignored properties of any visibility, and the public
    /// non-ignored fields, of one type as named value accessors. Names are matched case-sensitively
    /// or not, according to the cache setting captured when the accessor is built.
    /// </summary>
    public class ObjectAccessor : IObjectAccessor
    {
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaObject;

        private readonly Dictionary<string, IValueAccessor> _dictProperties;

        private Common.Compiled.CreateObject _createObject;


        internal ObjectAccessor(ObjectAccessorCache objectAccessorCache, Type typeObject)
        {
            _objectAccessorCache = objectAccessorCache;
            _typeMetaObject = objectAccessorCache.MetaCache[typeObject];

            if (_objectAccessorCache.IgnoreCase)
            {
                // The comparer is fixed at construction. This is why ObjectAccessorCache clears
                // its accessors when IgnoreCase changes, instead of updating existing
                // dictionaries.
                _dictProperties = new Dictionary<string, IValueAccessor>(StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                _dictProperties = new Dictionary<string, IValueAccessor>(StringComparer.Ordinal);
            }

            InitialiseAccessors();
        }

        public ObjectAccessorCache Cache
        {
            get { return _objectAccessorCache; }
        }

        public TypeMeta ObjectType
        {
            get { return _typeMetaObject; }
        }

        public IValueAccessor this[string strName]
        {
            get { return GetAccessor(strName); }
        }

        public IEnumerator<IValueAccessor> GetEnumerator()
        {
            return _dictProperties.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictProperties.Values.GetEnumerator();
        }

        /// <summary>
        /// The constructor delegate is compiled on first use and reused afterwards. When
        /// CreateConstructor returns null, Common.Compiled.EmptyContructor is used in its place.
        /// </summary>
        public object CreateInstance()
        {
            if (_createObject == null)
            {
                _createObject = Common.Compiled.CreateConstructor(_typeMetaObject.Type) ?? Common.Compiled.EmptyContructor;
            }
            return _createObject();
        }

        /// <summary>
        /// Returns null rather than throwing for a name with no accessor. The indexer shares this
        /// behaviour.
        /// </summary>
        public IValueAccessor GetAccessor(string strName)
        {
            IValueAccessor valueAccess = null;
            _dictProperties.TryGetValue(strName, out valueAccess);
            return valueAccess;
        }


        public bool HasAccessor(string strName)
        {
            return _dictProperties.ContainsKey(strName);
        }

        public IContainerAccessor GetContainerAccessor()
        {
            return _objectAccessorCache.GetContainerAccessor(_typeMetaObject);
        }

        private void InitialiseAccessors()
        {
            // Both public and non-public instance members are requested, so non-public properties
            // are included. Fields are narrowed to public ones in the loop below.
            MemberInfo[] members = _typeMetaObject.Type.FindMembers(MemberTypes.Property | MemberTypes.Field, (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), new MemberFilter(DelegateToSearchCriteria), null); ;
            foreach (MemberInfo memberItem in members)
            {
                PropertyInfo propertyInfo = memberItem as PropertyInfo;
                if (propertyInfo != null)
                {
                    // Indexed properties are skipped because they cannot be read or written with a
                    // single name and no arguments.
                    if (propertyInfo.GetIndexParameters().Length > 0 || ShouldIgnore(propertyInfo))
                    {
                        continue;
                    }

                    IValueAccessor accessor = new Accessor.MemberAcessors.PropertyAccessor(this, propertyInfo);
                    // Add throws ArgumentException on a repeated key. With case-insensitive names,
                    // two members whose names differ only by case make construction fail here.
                    _dictProperties.Add(propertyInfo.Name, accessor);
                    continue;
                }

                FieldInfo fieldInfo = memberItem as FieldInfo;
                if (fieldInfo != null)
                {
                    if (!fieldInfo.IsPublic)
                    {
                        continue;
                    }

                    if (ShouldIgnore(fieldInfo))
                    {
                        continue;
                    }

                    IValueAccessor accessor = new Accessor.MemberAcessors.FieldAccessor(this, fieldInfo);
                    _dictProperties.Add(fieldInfo.Name, accessor);
                    continue;
                }
            }
        }

        private bool DelegateToSearchCriteria(MemberInfo memberInfo, object objSearch)
        {
            if (memberInfo.MemberType == MemberTypes.Field
               || memberInfo.MemberType == MemberTypes.Property)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// IsDefined is called with inherit set to false, so only attributes declared directly on
        /// this member are checked. The attribute list is a snapshot taken from the ignore
        /// collection.
        /// </summary>
        private bool ShouldIgnore(MemberInfo memberInfo)
        {
            foreach (Type typIgnore in _objectAccessorCache.IgnoreAttributes)
            {
                if (memberInfo.IsDefined(typIgnore, false))
                {
                    return true;
                }
            }

            return false;
        }
    }
}


namespace WelmeLio.Core.Text.Serialisation.Accessor
{
    /// <summary>
    /// All three dictionaries are guarded by one lock, and entries are created on first request.
    /// Accessors are built while the lock is held, so ObjectAccessor construction (including
    /// reading IgnoreAttributes, which takes that collection's own lock) happens inside it.
    /// </summary>
    public class ObjectAccessorCache
    {
        private readonly Dictionary<Type, IObjectAccessor> _dictAccessors = new Dictionary<Type, IObjectAccessor>();
        private readonly Dictionary<Type, IContainerAccessor> _dictContainerAccessors = new Dictionary<Type, IContainerAccessor>();
        private readonly Dictionary<string, Type> _dictTypeNamesTypes = new Dictionary<string, Type>();
        private readonly TypeMetaCache _metaCache = new TypeMetaCache();
        private bool _bIgnoreCase;
        private readonly AttributeIgnoreCollection _attributeIgnore;
        private readonly object _syncLock = new object();

        public ObjectAccessorCache()
        {
            _attributeIgnore = new AttributeIgnoreCollection(this);
            // XmlIgnoreAttribute is ignored by default, so members marked with it are left out of
            // every accessor unless it is removed.
            _attributeIgnore.AddAttribute(typeof(System.Xml.Serialization.XmlIgnoreAttribute));
        }

        public TypeMetaCache MetaCache
        {
            get { return _metaCache; }
        }


        public bool IgnoreCase
        {
            get { return _bIgnoreCase; }
            set
            {
                // Accessors are cleared only on an actual change, because each accessor's name
                // comparer was fixed when it was built.
                if (_bIgnoreCase != value)
                {
                    _bIgnoreCase = value;
                    ClearAccessors();
                }

            }
        }


        public AttributeIgnoreCollection IgnoreAttributes
        {
            get { return _attributeIgnore; }
        }

        public IObjectAccessor this[Type typObject]
        {
            get { return GetAccessor(typObject); }
        }


        public IObjectAccessor GetAccessorFromObject(object objSource)
        {
            if (objSource == null)
            {
                return null;
            }
            return GetAccessor(objSource.GetType());
        }


        public IObjectAccessor GetAccessor<T>()
        {
            return GetAccessor(typeof(T));
        }


        /// <summary>
        /// Looks up or creates the accessor under the lock, so concurrent first requests for the
        /// same type produce a single shared instance.
        /// </summary>
        public IObjectAccessor GetAccessor(Type typObject)
        {
            IObjectAccessor objInfo = null;

            lock(_syncLock) 
            {
                if (!_dictAccessors.TryGetValue(typObject, out objInfo))
                {
                    objInfo = new ObjectAccessor(this, typObject);
                    _dictAccessors.Add(typObject, objInfo);
                }
            }
            return objInfo;
        }


        public IObjectAccessor GetAccessor(TypeMeta typeMeta)
        {
            return GetAccessor(typeMeta.Type);
        }


        public bool HasAccessor(Type typObject)
        {
            lock (_syncLock)
            {
                return _dictAccessors.ContainsKey(typObject);
            }
        }


        public IContainerAccessor GetContainerAccessorFromObject(object objSource)
        {
            if (objSource == null)
            {
                return null;
            }
            return GetContainerAccessor(_metaCache[objSource.GetType()]);
        }


        public IContainerAccessor GetContainerAccessor(Type typeContainer)
        {
            return GetContainerAccessor(_metaCache[typeContainer]);
        }


        public IContainerAccessor GetContainerAccessor(TypeMeta typeMeta)
        {
            IContainerAccessor accessor = null;
            lock (_syncLock)
            {
                if (!_dictContainerAccessors.TryGetValue(typeMeta.Type, out accessor))
                {
                    // Only array, list or container, dictionary, string dictionary and name-value
                    // dictionary codes produce an accessor. Any other code returns null and
                    // nothing is cached, so later calls for that type repeat the switch.
                    switch (typeMeta.ValueType)
                    {
                        case ValueCode.Array:
                            accessor = new Accessor.ContainerAccessors.Specialised.ArrayAccessor(this, typeMeta.Contents);
                            break;

                        case ValueCode.List:
                        case ValueCode.Container:
                            accessor = new Accessor.ContainerAccessors.ListAccessor(this, typeMeta.Type);
                            break;

                        case ValueCode.Dictionary:
                            accessor = new Accessor.ContainerAccessors.DictionaryAccessor(this, typeMeta.Type);
                            break;

                        case ValueCode.DictionaryString:
                            accessor = new Accessor.ContainerAccessors.Specialised.DictionaryStringAccessor(this);
                            break;

                        case ValueCode.DictionaryNameValue:
                            accessor = new Accessor.ContainerAccessors.Specialised.DictionaryNameValueAccessor(this);
                            break;
                    }

                    if (accessor != null)
                    {
                        _dictContainerAccessors.Add(typeMeta.Type, accessor);
                    }
                }
            }
            return accessor;
        }


        /// <summary>
        /// Both successful and failed lookups are cached under the full name given. A name that
        /// Type.GetType cannot resolve keeps returning null until Clear is called.
        /// </summary>
        public Type LookupTypeName(string strTypeName)
        {
            Type type = null;
            lock (_syncLock)
            {
                if (!_dictTypeNamesTypes.TryGetValue(strTypeName, out type))
                {
                    // Only the first two top-level parts (type name and assembly name) are passed
                    // on. For example, "Ns.Foo, LibAsm, Culture=neutral" is looked up as "Ns.Foo,
                    // LibAsm".
                    type = Type.GetType(MakeShortName(strTypeName, 2), false);
                    _dictTypeNamesTypes.Add(strTypeName, type);
                }
            }
            return type;
        }


        /// <summary>
        /// Unlike ClearAccessors, this also drops container accessors, cached type names and type
        /// metadata. The metadata cache is cleared outside this class's lock.
        /// </summary>
        public void Clear()
        {
            lock (_syncLock)
            {
                _dictAccessors.Clear();
                _dictContainerAccessors.Clear();
                _dictTypeNamesTypes.Clear();
            }
            _metaCache.Clear();
        }


        /// <summary>
        /// A new accessor is created on each call. Null accessors are not cached.
        /// </summary>
        public Accessor.MemberAcessors.NullAccessor CreateNullAccessor(Type typeReturn)
        {
            return new Accessor.MemberAcessors.NullAccessor(this, _metaCache[typeReturn]);
        }


        public Accessor.MemberAcessors.NullAccessor CreateNullAccessor(TypeMeta typeMeta)
        {
            return new Accessor.MemberAcessors.NullAccessor(this, typeMeta);
        }

        /// <summary>
        /// Only object accessors are dropped, because they depend on IgnoreCase and the ignore
        /// attributes. Container accessors and type-name results are kept.
        /// </summary>
        internal void ClearAccessors()
        {
            lock (_syncLock)
            {
                _dictAccessors.Clear();

            }
        }


        /// <summary>
        /// Whitespace-only parts are skipped without counting toward maxParts being filled with
        /// text, but they still use up an index. For example, "Ns.Foo, , LibAsm" with maxParts 2
        /// gives just "Ns.Foo".
        /// </summary>
        private string MakeShortName(string strTypeName, int maxParts)
        {
            StringBuilder sbShort = new StringBuilder();
            string[] arrParts = SplitOutsideBrackets(strTypeName);
            for (int iPartIndex = 0; iPartIndex < arrParts.Length && iPartIndex < maxParts; iPartIndex++)
            {
                string strPart = arrParts[iPartIndex].Trim();
                if (string.IsNullOrWhiteSpace(strPart))
                {
                    continue;
                }

                if (sbShort.Length > 0)
                {
                    sbShort.Append(", ");
                }
                sbShort.Append(strPart);
            }
            return sbShort.ToString();
        }

        /// <summary>
        /// Splits at commas that are not inside the bracketed generic arguments.
        /// </summary>
        private static string[] SplitOutsideBrackets(string strText)
        {
            List<string> lstParts = new List<string>();
            int iDepth = 0;
            int iStart = 0;
            // Commas nested inside brackets are kept. For example, "Ns.Box`1[[Ns.Item, LibAsm]],
            // LibAsm" splits into "Ns.Box`1[[Ns.Item, LibAsm]]" and " LibAsm", since the inner
            // comma occurs at depth 2.
            for (int iPos = 0; iPos < strText.Length; iPos++)
            {
                char c = strText[iPos];
                if (c == '[')
                {
                    iDepth++;
                }
                else if (c == ']')
                {
                    iDepth--;
                }
                else if (c == ',' && iDepth == 0)
                {
                    lstParts.Add(strText.Substring(iStart, iPos - iStart));
                    iStart = iPos + 1;
                }
            }
            // The text after the last top-level comma always forms a final part, so an input
            // without commas yields a single part holding the whole string.
            lstParts.Add(strText.Substring(iStart));
            return lstParts.ToArray();
        }


    }
}
