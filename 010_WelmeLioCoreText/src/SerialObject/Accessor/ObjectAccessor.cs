/*
 * Reflects over object types to provide name-keyed member accessors, container accessors and
 * per-type metadata, caching each so reflection runs once per type. ObjectAccessorCache is the
 * entry point: it memoises one ObjectAccessor per Type, picks a container accessor from the
 * ValueCode that TypeMeta assigns, and resolves type names trimmed to type and assembly. Accessors
 * reach TypeMeta through the shared TypeMetaCache. IgnoreCase is read when an ObjectAccessor is
 * built, which is why changing it drops the cached accessors.
 */
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using WelmeLio.Core.Text.SerialObject.Accessor.MemberAcessors;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using static WelmeLio.Core.Text.SerialObject.Accessor.Common.Compiled;
using ValueCode = WelmeLio.Core.Text.Serialisation.Accessor.ValueCode;

namespace WelmeLio.Core.Text.SerialObject.Accessor
{
  public class ObjectAccessor : IObjectAccessor
  {
    #region Private Data

    private readonly ObjectAccessorCache _objectAccessorCache;
    private readonly TypeMeta _typeMetaObject;
    /// <summary>
    /// Member accessors keyed by member name, compared ordinally with or without case according to
    /// the cache's IgnoreCase at construction time.
    /// </summary>
    private readonly Dictionary<string, IValueAccessor> _dictProperties;
    private CreateObject _createObject;

    #endregion

    #region Internal Constructor

    internal ObjectAccessor(
      ObjectAccessorCache objectAccessorCache,
      Type typeObject
      )
    {
      _objectAccessorCache = objectAccessorCache;
      _typeMetaObject = objectAccessorCache.MetaCache[typeObject];

      if (_objectAccessorCache.IgnoreCase)
        _dictProperties = new Dictionary<string, IValueAccessor>(StringComparer.OrdinalIgnoreCase);
      else
        _dictProperties = new Dictionary<string, IValueAccessor>(StringComparer.Ordinal);

      // This call must come last: the member accessors built here read the cache and this
      // accessor's ObjectType, both set just above, and they fill the dictionary created before
      // it.
      InitialiseAccessors();
    }

    #endregion

    #region Public Properties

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

    #endregion

    #region Public Methods

    public IEnumerator<IValueAccessor> GetEnumerator()
    {
      return _dictProperties.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _dictProperties.Values.GetEnumerator();
    }

    public object CreateInstance()
    {
      // A constructor delegate that cannot be built becomes EmptyContructor, so the build is not
      // retried on each call.
      if (_createObject == null)
        _createObject = CreateConstructor(_typeMetaObject.Type) ?? EmptyContructor;
      return _createObject();
    }

    public IValueAccessor GetAccessor(string strName)
    {
      IValueAccessor accessor = null;

      // An unknown name leaves accessor null, so callers get null rather than an exception;
      // matching follows the dictionary's case rule.
      _dictProperties.TryGetValue(strName, out accessor);
      return accessor;
    }

    public bool HasAccessor(string strName)
    {
      return _dictProperties.ContainsKey(strName);
    }

    public IContainerAccessor GetContainerAccessor()
    {
      return _objectAccessorCache.GetContainerAccessor(_typeMetaObject);
    }

    #endregion

    #region Private Internal Methods

    private void InitialiseAccessors()
    {
      PropertyInfo infoProperty;
      FieldInfo infoField;
      IValueAccessor accessor;

      // Public and non-public instance fields and properties are gathered here;
      // DelegateToSearchCriteria accepts every field and property that FindMembers passes to it.
      foreach (MemberInfo infoMember in _typeMetaObject.Type.FindMembers(
        MemberTypes.Field | MemberTypes.Property,
        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
        DelegateToSearchCriteria,
        null
        ))
      {
        infoProperty = infoMember as PropertyInfo;
        if (infoProperty != null)
        {
          // Indexers are excluded because they need arguments, while non-public properties are
          // kept, unlike fields. A member marked with an ignored attribute is skipped.
          if (infoProperty.GetIndexParameters().Length == 0 && ! ShouldIgnore(infoProperty))
          {
            accessor = new MemberAcessors.PropertyAccessor(this, infoProperty);
            // Add throws on a repeated key, so with IgnoreCase on, two members whose names differ
            // only in case make construction fail with ArgumentException.
            _dictProperties.Add(infoProperty.Name, accessor);
          }
        }
        else
        {
          infoField = infoMember as FieldInfo;
          if (infoField != null)
          {
            // Only public fields get accessors, so private fields, including compiler-generated
            // auto-property backing fields, are left out.
            if (infoField.IsPublic && ! ShouldIgnore(infoField))
            {
              accessor = new MemberAcessors.FieldAccessor(this, infoField);
              _dictProperties.Add(infoField.Name, accessor);
            }
          }
        }
      }
    }

    private bool DelegateToSearchCriteria(MemberInfo memberInfo, object objSearch)
    {
      if (memberInfo.MemberType == MemberTypes.Field || memberInfo.MemberType == MemberTypes.Property)
        return true;
      return false;
    }

    /// <summary>
    /// Any one of the configured attribute types, checked with inherit set to false, hides the
    /// member; by default that list holds XmlIgnoreAttribute.
    /// </summary>
    private bool ShouldIgnore(MemberInfo memberInfo)
    {
      foreach (Type typeAttribute in _objectAccessorCache.IgnoreAttributes)
      {
        if (memberInfo.IsDefined(typeAttribute, false))
          return true;
       }
      return false;
    }

    #endregion
  }

  public class ObjectAccessorCache
  {
    #region Private Data

    private bool _bIgnoreCase = false;

    private readonly object _syncLock = new object();
    private readonly Dictionary<Type, IObjectAccessor> _dictAccessors = new Dictionary<Type, IObjectAccessor>();
    private readonly Dictionary<Type, IContainerAccessor> _dictContainerAccessors = new Dictionary<Type, IContainerAccessor>();
    /// <summary>
    /// Maps the exact string given to LookupTypeName to the resolved Type, including null for names
    /// that did not resolve.
    /// </summary>
    private readonly Dictionary<string, Type> _dictTypeNamesTypes = new Dictionary<string, Type>();

    private readonly TypeMetaCache _metaCache = new TypeMetaCache();

    private readonly AttributeIgnoreCollection _attributeIgnore;

    #endregion

    #region Constructors

    public ObjectAccessorCache()
    {
      _attributeIgnore = new AttributeIgnoreCollection(this);
      // By default, members marked with XmlIgnoreAttribute get no accessor.
      _attributeIgnore.AddAttribute(typeof(XmlIgnoreAttribute));
    }

    #endregion

    #region Public Properties

    public TypeMetaCache MetaCache
    {
      get { return _metaCache; }
    }

    public bool IgnoreCase
    {
      get { return _bIgnoreCase; }
      set
      {
        // Only a real change clears the object accessors, which fix their name comparer when
        // built. Container accessors, type names and metadata are kept, and accessors already held
        // by callers keep the old comparer.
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

    #endregion

    #region Public Methods

    public IObjectAccessor GetAccessorFromObject(object objSource)
    {
      // A null source yields null because there is no runtime type to look up; otherwise the
      // object's runtime type, not its declared type, picks the accessor.
      if (objSource == null)
        return null;
      return GetAccessor(objSource.GetType());
    }

    public IObjectAccessor GetAccessor<T>()
    {
      return GetAccessor(typeof(T));
    }

    public IObjectAccessor GetAccessor(Type typObject)
    {
      IObjectAccessor accessor = null;

      // The accessor is built inside the lock, so concurrent callers asking for one type share a
      // single instance. Building it reflects over the members and takes the metadata cache's lock
      // while this one is held.
      lock (_syncLock)
      {
        if (!_dictAccessors.TryGetValue(typObject, out accessor))
        {
          accessor = new ObjectAccessor(this, typObject);
          _dictAccessors.Add(typObject, accessor);
        }
      }

      return accessor;
    }

    public IObjectAccessor GetAccessor(TypeMeta typeMeta)
    {
      return GetAccessor(typeMeta.Type);
    }

    public bool HasAccessor(Type typObject)
    {
      lock (_syncLock)
        return _dictAccessors.ContainsKey(typObject);
    }

    public IContainerAccessor GetContainerAccessorFromObject(object objSource)
    {
      if (objSource == null)
        return null;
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
        // Only types that reach a matching case are cached. Any other ValueCode, such as Custom or
        // a scalar, yields null and is evaluated again on every call.
        if (!_dictContainerAccessors.TryGetValue(typeMeta.Type, out accessor))
        {
          switch (typeMeta.ValueType)
          {
            case ValueCode.Array:
              // Arrays are keyed by the array type but built from the element type; for string[],
              // Contents is string.
              accessor = new ContainerAccessors.Specialised.ArrayAccessor(this, typeMeta.Contents);
              break;

            case ValueCode.List:
            case ValueCode.Container:
              accessor = new ContainerAccessors.ListAccessor(this, typeMeta.Type);
              break;

            case ValueCode.Dictionary:
              accessor = new ContainerAccessors.DictionaryAccessor(this, typeMeta.Type);
              break;

            case ValueCode.DictionaryString:
              accessor = new ContainerAccessors.Specialised.DictionaryStringAccessor(this);
              break;

            case ValueCode.DictionaryNameValue:
              accessor = new ContainerAccessors.Specialised.DictionaryNameValueAccessor(this);
              break;
          }

          if (accessor != null)
            _dictContainerAccessors.Add(typeMeta.Type, accessor);
        }
      }

      return accessor;
    }

    public Type LookupTypeName(string strTypeName)
    {
      Type type = null;

      lock (_syncLock)
      {
        if (!_dictTypeNamesTypes.TryGetValue(strTypeName, out type))
        {
          // Only the type name and assembly name are kept before resolving, so version, culture
          // and key parts no longer constrain the lookup. With throwOnError false an unresolved
          // name yields null, and that null is cached too until Clear.
          type = Type.GetType(MakeShortName(strTypeName, 2), false);
          _dictTypeNamesTypes.Add(strTypeName, type);
        }
      }

      return type;
    }

    public void Clear()
    {
      lock (_syncLock)
      {
        _dictAccessors.Clear();
        _dictContainerAccessors.Clear();
        _dictTypeNamesTypes.Clear();
      }

      // The metadata cache is cleared after this lock is released, under its own lock.
      _metaCache.Clear();
    }

    #endregion

    #region Handy Methods

    public NullAccessor CreateNullAccessor(Type typeReturn)
    {
      return new NullAccessor(this, _metaCache[typeReturn]);
    }

    public NullAccessor CreateNullAccessor(TypeMeta typeMeta)
    {
      return new NullAccessor(this, typeMeta);
    }

    #endregion

    #region Internal Methods

    internal void ClearAccessors()
    {
      lock (_syncLock)
        _dictAccessors.Clear();
    }

    #endregion

    #region Private Methods

    private string MakeShortName(string strTypeName, int maxParts)
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      string strPart;
      int intIndex;
      //  typeString must be in AssemblyQualifiedName format
      string[] astrTypeName = SplitOutsideBrackets(strTypeName);

      // Keeps the first maxParts top-level parts, trimmed and joined with ", "; blank parts are
      // skipped but still count. With maxParts 2, "Ns.Box`1[[Ns.Item, LibA, X]], LibB, Y" gives
      // "Ns.Box`1[[Ns.Item, LibA, X]], LibB", and "A,,B" gives just "A".
      for (intIndex = 0; intIndex < astrTypeName.Length && intIndex < maxParts; intIndex++)
      {
        strPart = astrTypeName[intIndex].Trim();
        if (! string.IsNullOrWhiteSpace(strPart))
        {
          if (builder.Length > 0)
            builder.Append(", ");
          builder.Append(strPart);
        }
      }

      return builder.ToString();
    }

    private static string[] SplitOutsideBrackets(string strText)
    {
      List<string> listParts = new List<string>();
      int intDepth = 0;
      int intStart = 0;

      // Commas inside square brackets belong to generic argument names and are not split on. The
      // text after the last top-level comma is added after the loop, so input with no comma gives
      // one part.
      for (int intPos = 0; intPos < strText.Length; intPos++)
      {
        char ch = strText[intPos];
        if (ch == '[')
          intDepth++;
        else if (ch == ']')
          intDepth--;
        else if (ch == ',' && intDepth == 0)
        {
          listParts.Add(strText.Substring(intStart, intPos - intStart));
          intStart = intPos + 1;
        }
      }
      listParts.Add(strText.Substring(intStart));

      return listParts.ToArray();
    }

    #endregion
  }

  /// <summary>
  /// Classifies one Type once, at construction, into flags and a ValueCode that the accessors use
  /// for conversion, iteration and instance creation. Nullable&lt;T&gt; is classified by T, arrays
  /// and generics record their element type or type arguments, and the first matching rule in
  /// ProcessType decides the code.
  /// </summary>
  public class TypeMeta
  {
    #region Constructor

    public TypeMeta(Type typeDescribed)
    {
      _typeDescribed = typeDescribed;
      ProcessType();
    }

    #endregion

    #region Private Fields

    private readonly Type _typeDescribed;

    private Type[] _atypesGeneric = null;
    private ValueFlags _valueFlags = 0;
    private ValueCode _valueType = 0;

    /// <summary>
    /// Scalar types shared by all instances; a type found here gets the Assign flag and the listed
    /// code.
    /// </summary>
    private static readonly Dictionary<Type, ValueCode> _dictAssignableType;
    #endregion

    #region Initialise
    static TypeMeta()
    {
      _dictAssignableType = new Dictionary<Type, ValueCode>();
      _dictAssignableType[typeof(string)] = ValueCode.String;
      _dictAssignableType[typeof(char)] = ValueCode.Char;
      _dictAssignableType[typeof(sbyte)] = ValueCode.Int8;
      _dictAssignableType[typeof(short)] = ValueCode.Int16;
      _dictAssignableType[typeof(int)] = ValueCode.Int32;
      _dictAssignableType[typeof(long)] = ValueCode.Int64;
      _dictAssignableType[typeof(byte)] = ValueCode.UInt8;
      _dictAssignableType[typeof(ushort)] = ValueCode.UInt16;
      _dictAssignableType[typeof(uint)] = ValueCode.UInt32;
      _dictAssignableType[typeof(ulong)] = ValueCode.UInt64;
      _dictAssignableType[typeof(float)] = ValueCode.Single;
      _dictAssignableType[typeof(double)] = ValueCode.Double;
      _dictAssignableType[typeof(decimal)] = ValueCode.Decimal;
      _dictAssignableType[typeof(TimeSpan)] = ValueCode.TimeSpan;
      _dictAssignableType[typeof(DateTime)] = ValueCode.DateTime;
      _dictAssignableType[typeof(DateTimeOffset)] = ValueCode.DateTimeOffset;
      _dictAssignableType[typeof(bool)] = ValueCode.Boolean;
      _dictAssignableType[typeof(Guid)] = ValueCode.Guid;
    }
    #endregion

    #region Public Properties

    public Type Type
    {
      get { return _typeDescribed; }
    }

    public Type[] Generics
    {
      get { return _atypesGeneric; }
    }

    public Type Return
    {
      get
      {
        if (IsNullable && _atypesGeneric != null)
          return _atypesGeneric[0];
        return _typeDescribed;
      }
    }

    public Type Contents   //  Only applicable to arrays and generic collections
    {
      // Holds the element type for arrays and the first type argument for generics, so
      // Dictionary<string, int> gives string; non-generic collections give null.
      get { if (_atypesGeneric != null) return _atypesGeneric[0]; return null; }
    }

    public Type IntendedBase
    {
      get
      {
        // Arrays give their element type and anything else gives Return, so int[] gives int and
        // int? also gives int.
        if (_valueType == ValueCode.Array)
          return Contents;
        return Return;
      }
    }

    private static Dictionary<Type, ValueCode> Assignables
    {
      get { return _dictAssignableType; }
    }

    public ValueCode ValueType
    {
      get { return _valueType; }
    }

    public bool IsNullable
    {
      get { return (_valueFlags & ValueFlags.Nullable) != 0; }
    }

    public bool IsAssignable
    {
      get { return (_valueFlags & ValueFlags.Assign) != 0; }
    }

    public bool IsGeneric
    {
      get { return (_valueFlags & ValueFlags.Generic) != 0; }
    }

    public bool IsAnonymous
    {
      get { return (_valueFlags & ValueFlags.Anonymous) != 0; }
    }

    public bool IsCreateable
    {
      // Struct excludes primitives, enums and decimal, so DateTime and Guid count as createable
      // while int and enums do not; every class counts, string included.
      get { return (_valueFlags & (ValueFlags.Class | ValueFlags.Struct))  != 0; }
    }

    public bool CanIterate
    {
      get { return (_valueFlags & ValueFlags.Iterate) != 0; }
    }

    public bool IsEnumFlags
    {
      get { return (_valueFlags & ValueFlags.EnumFlags) != 0; }
    }

    #endregion

    #region Public Methods

    public bool CanAssignFrom(TypeMeta typeMeta)  // Automatable conversion
    {
      // Both sides must carry the Assign flag, so an int meta and a string meta match, but an int
      // and a custom class do not.
      return (_valueFlags & typeMeta._valueFlags & (ValueFlags.Assign)) != 0;
    }

    public bool CanCopyFrom(TypeMeta typeMeta)  // Manual copy by reference
    {
      // True only when both are Custom types, the only case in which ProcessType sets Copy.
      return (_valueFlags & typeMeta._valueFlags & (ValueFlags.Copy)) != 0;
    }

    public bool CanIterateFrom(TypeMeta typeMeta)
    {
      return (_valueFlags & typeMeta._valueFlags & (ValueFlags.Iterate)) != 0;
    }

    public Type GetGenericType(int intIndex)
    {
      if (_atypesGeneric == null)
        return null;
      else if (intIndex >= _atypesGeneric.Length)
        return null;
      return _atypesGeneric[intIndex];
    }

    #endregion

    #region Private Methods

    private void ProcessType()
    {
      Type typeOpenGeneric = null;

      _valueFlags = _valueFlags | (_typeDescribed.IsPrimitive ? ValueFlags.Primitive : 0);
      _valueFlags = _valueFlags | (_typeDescribed.IsClass ? ValueFlags.Class : 0);
      // decimal is excluded explicitly because it is a non-primitive value type that is listed
      // with the scalars.
      if (_typeDescribed.IsValueType && !_typeDescribed.IsPrimitive && ! _typeDescribed.IsEnum && _typeDescribed != typeof(decimal))
        _valueFlags |= ValueFlags.Struct;
      _valueFlags = _valueFlags | (_typeDescribed.IsInterface ? ValueFlags.Interface : 0);
      _valueFlags = _valueFlags | (_typeDescribed.IsValueType ? ValueFlags.ValueType : 0);

      if (_typeDescribed.IsGenericType)
      {
        // For Nullable<T> the single argument is T, which Return relies on below.
        _atypesGeneric = _typeDescribed.GetGenericArguments();

        _valueFlags = _valueFlags | ValueFlags.Generic;
        typeOpenGeneric = _typeDescribed.GetGenericTypeDefinition();
        _valueFlags = _valueFlags | (typeOpenGeneric == typeof(Nullable<>) ? ValueFlags.Nullable : 0);

        // Only generic types reach this test, so a compiler-generated type counts as anonymous
        // only when it is also generic and has no namespace and no declaring type.
        if (_typeDescribed.Namespace == null && _typeDescribed.DeclaringType == null && System.Linq.Enumerable.Any(_typeDescribed.GetCustomAttributes(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)))
          _valueFlags |= ValueFlags.Anonymous;
      }

      // Classifying Return rather than the described type makes int? come out as Int32 with
      // Assign, and a nullable enum as Enum.
      Type typeReturn = Return;
      if (typeReturn.IsEnum)
      {
        _valueFlags |= ValueFlags.Assign;
        _valueType = ValueCode.Enum;
        if (typeReturn.IsDefined(typeof(FlagsAttribute), false))
          _valueFlags |= ValueFlags.EnumFlags;
        return;
      }

      // This runs before the collection rules, so string, though enumerable, becomes String rather
      // than Container.
      if (Assignables.TryGetValue(typeReturn, out _valueType))
      {
        _valueFlags |= ValueFlags.Assign;
        return;
      }

      // object gets Unknown and no Assign, Copy or Iterate flag, so every Can...From test
      // involving it is false.
      if (typeReturn == typeof(object))
      {
        _valueType = ValueCode.Unknown;
        return;
      }

      if (typeReturn.IsArray)
      {
        if (typeReturn == typeof(byte[]))
        {
          _valueFlags |= ValueFlags.Assign;
          _valueType = ValueCode.ByteArray;
          return;
        }

        // Storing the element type lets Contents, Generics and GetGenericType treat arrays like
        // single-argument generics; byte[] is taken out above as one assignable value.
        _atypesGeneric = new Type[] { typeReturn.GetElementType() };

        _valueFlags |= ValueFlags.Iterate;
        _valueType = ValueCode.Array;
        return;
      }

      if (typeOpenGeneric == null)
      {
        // Order matters for non-generic types: the specialised dictionaries come before
        // IDictionary, IDictionary before ICollection, and ICollection before IEnumerable, so a
        // Hashtable is Dictionary and an ArrayList is List.
        if (typeof(System.Collections.Specialized.StringDictionary).IsAssignableFrom(typeReturn))
        {
          _valueFlags |= ValueFlags.Iterate;
          _valueType = ValueCode.DictionaryString;
          return;
        }
        if (typeof(System.Collections.Specialized.NameValueCollection).IsAssignableFrom(typeReturn))
        {
          _valueFlags |= ValueFlags.Iterate;
          _valueType = ValueCode.DictionaryNameValue;
          return;
        }

        if (typeof(IDictionary).IsAssignableFrom(typeReturn))
        {
          _valueFlags |= ValueFlags.Iterate;
          _valueType = ValueCode.Dictionary;
          return;
        }

        if (typeof(ICollection).IsAssignableFrom(typeReturn))
        {
          _valueFlags |= ValueFlags.Iterate;
          _valueType = ValueCode.List;
          return;
        }

        if (typeof(IEnumerable).IsAssignableFrom(typeReturn))
        {
          _valueFlags |= ValueFlags.Iterate;
          _valueType = ValueCode.Container;
          return;
        }
      }
      else
      {
        // The open definition itself is tested first, then its interfaces, and the first match in
        // the order the runtime lists them wins.
        foreach (Type interfaceTest in new[] { typeOpenGeneric }.Concat(typeOpenGeneric.GetInterfaces().Where(x => x.IsGenericType).Select(x => x.GetGenericTypeDefinition())))
        {
          // Testing the definition first covers interface types. For IEnumerable<string>,
          // IEnumerable<> matches directly, which GetInterfaces alone would miss because an
          // interface does not list itself.
          if (interfaceTest == typeof(System.Collections.Generic.IDictionary<,>))
          {
            _valueFlags |= ValueFlags.Iterate;
            _valueType = ValueCode.Dictionary;
            return;
          }

          if (interfaceTest == typeof(System.Collections.Generic.ICollection<>))
          {
            _valueFlags |= ValueFlags.Iterate;
            _valueType = ValueCode.List;
            return;
          }

          if (interfaceTest == typeof(System.Collections.Generic.IEnumerable<>))
          {
            _valueFlags |= ValueFlags.Iterate;
            _valueType = ValueCode.Container;
            return;
          }
        }
      }

      // Anything left, such as a plain class, a nullable struct or a generic type implementing
      // none of the listed interfaces, becomes Custom; this is the only path that sets Copy.
      _valueFlags |= ValueFlags.Copy;
      _valueType = ValueCode.Custom;

      return;
    }

    #endregion
  }

  /// <summary>
  /// Hands out one TypeMeta per Type, created on first request under a lock so that concurrent
  /// callers share it.
  /// </summary>
  public class TypeMetaCache
  {
    #region Private Data

    private readonly object _syncLock = new object();
    private readonly Dictionary<Type, TypeMeta> _dictMetas = new Dictionary<Type, TypeMeta>();

    #endregion

    #region Constructors

    #endregion

    #region Public Properties

    public TypeMeta this[Type typObject]
    {
      get { return GetMeta(typObject); }
    }

    #endregion

    #region Public Methods

    public TypeMeta GetMeta(Type typObject)
    {
      TypeMeta meta = null;

      lock (_syncLock)
      {
        if (!_dictMetas.TryGetValue(typObject, out meta))
        {
          meta = new TypeMeta(typObject) ;
          _dictMetas.Add(typObject, meta);
        }
      }

      return meta;
    }

    public bool HasMeta(Type typObject)
    {
      lock (_syncLock)
        return _dictMetas.ContainsKey(typObject);
    }

    public void Clear()
    {
      // Metas already held by accessors stay in use; only later lookups build fresh ones.
      lock (_syncLock)
        _dictMetas.Clear();
    }

    #endregion
  }
}
