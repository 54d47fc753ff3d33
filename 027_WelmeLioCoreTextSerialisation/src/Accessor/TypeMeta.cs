/*
 * Classifies a Type once, in its constructor, into a ValueCode and a set of ValueFlags that the
 * accessors consult. ProcessType first records CLR traits (primitive, class, struct, interface,
 * value type, generic arguments, Nullable, anonymous), then classifies the unwrapped Return type
 * as an enum, a known scalar, object, an array or a container, defaulting to a copyable custom
 * type. The Can...From methods compare two instances by intersecting their flags, and Generics,
 * Contents and Return expose the argument types gathered along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Specialized;

namespace WelmeLio.Core.Text.Serialisation.Accessor
    {
    /// <summary>
    /// Usefull for determining how to process a type
    /// </summary>
    public class TypeMeta
        {
        #region Private Members
        private readonly Type _typeDescribed;
        /// <summary>
        /// Holds the generic arguments of a generic type, or the single element type of an array
        /// other than byte[]; it is null otherwise.
        /// </summary>
        private Type[] _atypesGeneric;
        /// <summary>
        /// Filled only by ProcessType; every Is and Can member is a bit test on it.
        /// </summary>
        private ValueFlags _valueFlags;
        private ValueCode _valueType;
        #endregion // Private Members

        #region Constructor
        public TypeMeta(Type typeDescribed)
            {
            _typeDescribed = typeDescribed;
            ProcessType();
            }
        #endregion // Constructor

        #region Helper Members
        /// <summary>
        /// An exact-type lookup of the scalar types that get the Assign flag; a wrapped type does
        /// not match, which is why Nullable&lt;T&gt; is unwrapped through Return before the lookup.
        /// </summary>
        private static readonly Dictionary<Type, ValueCode> _dictAssignableType;
        static TypeMeta()
            {
            _dictAssignableType = new Dictionary<Type, ValueCode>();
            _dictAssignableType[typeof(string)] = ValueCode.String;
            _dictAssignableType[typeof(char)] = ValueCode.Char;
            _dictAssignableType[typeof(sbyte)] = ValueCode.Int8;
            _dictAssignableType[typeof(Int16)] = ValueCode.Int16;
            _dictAssignableType[typeof(Int32)] = ValueCode.Int32;
            _dictAssignableType[typeof(Int64)] = ValueCode.Int64;
            _dictAssignableType[typeof(byte)] = ValueCode.UInt8;
            _dictAssignableType[typeof(UInt16)] = ValueCode.UInt16;
            _dictAssignableType[typeof(UInt32)] = ValueCode.UInt32;
            _dictAssignableType[typeof(UInt64)] = ValueCode.UInt64;
            _dictAssignableType[typeof(float)] = ValueCode.Single;
            _dictAssignableType[typeof(double)] = ValueCode.Double;
            _dictAssignableType[typeof(decimal)] = ValueCode.Decimal;
            _dictAssignableType[typeof(TimeSpan)] = ValueCode.TimeSpan;
            _dictAssignableType[typeof(DateTime)] = ValueCode.DateTime;
            _dictAssignableType[typeof(DateTimeOffset)] = ValueCode.DateTimeOffset;
            _dictAssignableType[typeof(bool)] = ValueCode.Boolean;
            _dictAssignableType[typeof(Guid)] = ValueCode.Guid;
            }
        #endregion // Helper Members

        #region Public Properties
        public Type Type
            { get { return _typeDescribed; } }

        public Type[] Generics
            { get { return _atypesGeneric; } }

        /// <summary>
        /// For int? the Nullable flag and argument list are set, so int is returned; for any other
        /// type the type itself is returned.
        /// </summary>
        public Type Return
            {
            get
                {
                if (IsNullable && _atypesGeneric != null)
                    {
                    return _atypesGeneric[0];
                    }
                return _typeDescribed;
                }
            }

        /// <summary>
        /// The first generic argument or array element type: string for List&lt;string&gt; or
        /// string[], the key type for Dictionary&lt;string,int&gt;, and null for a plain
        /// non-generic class.
        /// </summary>
        public Type Contents
            { get { if (_atypesGeneric != null) { return _atypesGeneric[0]; } return null; } }

        /// <summary>
        /// The element type for arrays and the unwrapped Return type otherwise: int for int[], long
        /// for long?.
        /// </summary>
        public Type IntendedBase
            { get { return (_valueType == ValueCode.Array ? Contents : Return); } }

        private static Dictionary<Type, ValueCode> Assignables
            { get { return _dictAssignableType; } }
        #endregion // Public Properties

        #region Public Information Properties
        public ValueCode ValueType
            { get { return _valueType; } }

        public bool IsNullable
            { get { return ((_valueFlags & ValueFlags.Nullable) != 0); } }

        public bool IsAssignable
            { get { return ((_valueFlags & ValueFlags.Assign) != 0); } }

        public bool IsGeneric
            { get { return ((_valueFlags & ValueFlags.Generic) != 0); } }

        public bool IsAnonymous
            { get { return ((_valueFlags & ValueFlags.Anonymous) != 0); } }

        /// <summary>
        /// True for classes, including string and abstract classes, and for non-enum, non-primitive
        /// value types such as DateTime or Guid; false for interfaces, enums, primitives and
        /// decimal.
        /// </summary>
        public bool IsCreateable
            { get { return ((_valueFlags & (ValueFlags.Class|ValueFlags.Struct)) != 0); } }

        public bool CanIterate
            { get { return ((_valueFlags & ValueFlags.Iterate) != 0); } }

        public bool IsEnumFlags
            { get { return ((_valueFlags & ValueFlags.EnumFlags) != 0); } }
        #endregion // Public Information Properties

        #region Public Members
        /// <summary>
        /// Tests only that both types carry Assign, not that they are the same type: int and string
        /// give true.
        /// </summary>
        public bool CanAssignFrom(TypeMeta typeMeta)
            { return ((_valueFlags & typeMeta._valueFlags & ValueFlags.Assign) != 0); }

        /// <summary>
        /// The same intersection for Copy, so two unrelated Custom types both qualify.
        /// </summary>
        public bool CanCopyFrom(TypeMeta typeMeta)
            { return ((_valueFlags & typeMeta._valueFlags & ValueFlags.Copy) != 0); }

        public bool CanIterateFrom(TypeMeta typeMeta)
            { return ((_valueFlags & typeMeta._valueFlags & ValueFlags.Iterate) != 0); }

        /// <summary>
        /// Returns null when there are no generic arguments or the index is past the end, which
        /// lets ContainerAccessor reject Add overloads by comparison.
        /// </summary>
        public Type GetGenericType(int intIndex)
            {
            if (_atypesGeneric == null)
                {
                return null;
                }

            if (intIndex >= _atypesGeneric.Length)
                {
                return null;
                }
            return _atypesGeneric[intIndex];
            }
        #endregion // Public Members

        #region Private Members
        private void ProcessType()
            {
            Type typeDefinition = null;

            _valueFlags |= (_typeDescribed.IsPrimitive ? ValueFlags.Primitive : 0);
            _valueFlags |= (_typeDescribed.IsClass ? ValueFlags.Class : 0);

            // decimal is a non-primitive value type, so it is excluded by name; Nullable<T> and
            // structs such as DateTime do get Struct.
            if (_typeDescribed.IsValueType && !_typeDescribed.IsPrimitive && !_typeDescribed.IsEnum && _typeDescribed != typeof(decimal))
                {
                _valueFlags |= ValueFlags.Struct;
                }
            _valueFlags |= (_typeDescribed.IsInterface ? ValueFlags.Interface : 0);
            _valueFlags |= (_typeDescribed.IsValueType ? ValueFlags.ValueType : 0);

            // The generic arguments and the Nullable flag must be set before Return is read below,
            // since Return depends on both.
            if (_typeDescribed.IsGenericType)
                {
                // Grab type arguments:
                _atypesGeneric = _typeDescribed.GetGenericArguments();
                _valueFlags |= ValueFlags.Generic;

                typeDefinition = _typeDescribed.GetGenericTypeDefinition();
                _valueFlags |= (typeDefinition == typeof(Nullable<>) ? ValueFlags.Nullable : 0);

                // Only generic types reach this check; a type with no namespace and no declaring
                // type is then flagged if it carries CompilerGeneratedAttribute.
                if (_typeDescribed.Namespace == null && _typeDescribed.DeclaringType == null)
                    {
                    if (_typeDescribed.GetCustomAttributes(typeof(CompilerGeneratedAttribute), false).Any())
                        {
                        _valueFlags |= ValueFlags.Anonymous;
                        }
                    }
                }

            // Will process type on target type even if wrapped across a nullable ?GUID? var as an example
            Type typePlain = Return;

            // The enum test runs first on the unwrapped type, so both an enum and its nullable
            // form get code Enum and Assign; FlagsAttribute adds EnumFlags.
            if (typePlain.IsEnum)
                {
                // Assignable
                _valueFlags |= ValueFlags.Assign;
                _valueType = ValueCode.Enum;

                if (typePlain.IsDefined(typeof(FlagsAttribute), false))
                    {
                    _valueFlags |= ValueFlags.EnumFlags;
                    }
                }
            else if (Assignables.TryGetValue(typePlain, out _valueType))
                {
                // On a miss TryGetValue leaves the default ValueCode in _valueType, and each later
                // branch assigns its own code.
                _valueFlags |= ValueFlags.Assign;
                }
            else if (typePlain == typeof(object))
                {
                // Container is of a type 'object' not assignable
                _valueType = ValueCode.Unknown;
                }
            else if (typePlain.IsArray)
                {
                // byte[] is kept whole as an assignable scalar; any other array becomes iterable,
                // with its element type stored as the single generic argument so Contents and
                // IntendedBase report it.
                if (typePlain == typeof(byte[]))
                    {
                    _valueFlags |= ValueFlags.Assign;
                    _valueType = ValueCode.ByteArray;
                    }
                else
                    {
                    _atypesGeneric = new Type[] { typePlain.GetElementType() };
                    _valueFlags |= ValueFlags.Iterate;
                    _valueType = ValueCode.Array;
                    }
                }
            else if (typeDefinition == null)
                {
                // For non-generic types, specific types are tested before broader interfaces:
                // NameValueCollection is also an ICollection and would otherwise be coded List.
                // ArrayList ends as List and Hashtable as Dictionary.
                if (typeof(StringDictionary).IsAssignableFrom(typePlain))
                    {
                    _valueFlags |= ValueFlags.Iterate;
                    _valueType = ValueCode.DictionaryString;
                    }
                else if (typeof(NameValueCollection).IsAssignableFrom(typePlain))
                    {
                    _valueFlags |= ValueFlags.Iterate;
                    _valueType = ValueCode.DictionaryNameValue;
                    }
                else if (typeof(IDictionary).IsAssignableFrom(typePlain))
                    {
                    _valueFlags |= ValueFlags.Iterate;
                    _valueType = ValueCode.Dictionary;
                    }
                else if (typeof(ICollection).IsAssignableFrom(typePlain))
                    {
                    _valueFlags |= ValueFlags.Iterate;
                    _valueType = ValueCode.List;
                    }
                else if (typeof(IEnumerable).IsAssignableFrom(typePlain))
                    {
                    _valueFlags |= ValueFlags.Iterate;
                    _valueType = ValueCode.Container;
                    }
                else
                    {
                    // Anything else, such as a plain class or struct, is Custom and marked Copy.
                    _valueFlags |= ValueFlags.Copy;
                    _valueType = ValueCode.Custom;
                    }
                }
            else
                {
                // Tests the open generic definition itself, then its interfaces. The first match in
                // the order returned decides the code, and that order is not guaranteed.
                IEnumerable<Type> genericInterfaces = new[] { typeDefinition }.Concat(from x in typeDefinition.GetInterfaces() where x.IsGenericType select x.GetGenericTypeDefinition());

                // For IDictionary<string,int> itself the definition is IDictionary<,>, which comes
                // first in the sequence and gives Dictionary.
                foreach (Type type in genericInterfaces)
                    {
                    if (type == typeof(IDictionary<,>))
                        {
                        _valueFlags |= ValueFlags.Iterate;
                        _valueType = ValueCode.Dictionary;
                        break;
                        }

                    if (type == typeof(ICollection<>))
                        {
                        _valueFlags |= ValueFlags.Iterate;
                        _valueType = ValueCode.List;
                        break;
                        }

                    if (type == typeof(IEnumerable<>))
                        {
                        _valueFlags |= ValueFlags.Iterate;
                        _valueType = ValueCode.Container;
                        break;
                        }
                    }

                // No generic collection interface matched, as with KeyValuePair<,> or a
                // Nullable<T> of a custom struct, so the type becomes Custom and Copy.
                if ((_valueFlags & ValueFlags.Iterate) == 0)
                    {
                    _valueFlags |= ValueFlags.Copy;
                    _valueType = ValueCode.Custom;
                    }
                }
            }
        #endregion // Private Members
        }
    }
