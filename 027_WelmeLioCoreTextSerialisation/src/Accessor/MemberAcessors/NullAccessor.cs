using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Accessor.MemberAcessors
    {
    /// <summary>
    /// A NULL accessor for non existing property or fields and array pointers
    /// </summary>
    public class NullAccessor : IValueAccessor
        {
        #region Private Members and Constructor
        /// <summary>
        /// Stands in where no real member exists. Every operation is a no-op: reads return null,
        /// setters return the target unchanged, and it always reports itself read-only.
        /// </summary>
        private readonly ObjectAccessorCache _accessorCache;
        private readonly TypeMeta _typeMeta;

        internal NullAccessor(ObjectAccessorCache accessorCache, TypeMeta typeMeta)
            {
            _accessorCache = accessorCache;
            _typeMeta = typeMeta;
            }
        #endregion // Private Members and Constructor

        #region IValueAccessor Members
        public ObjectAccessorCache Cache
            { get { return _accessorCache; } }

        public string Name
            { get { return string.Empty; } }

        public TypeMeta ReturnType
            { get { return _typeMeta; } }

        public bool ReadOnly
            { get { return true; } }

        public object GetValue(object objSource)
            { return null; }

        /// <summary>
        /// Returns the target, like MemberAccessor on a read-only member.
        /// </summary>
        public object SetValue(object objTarget, object objValue)
            { return objTarget; }

        public object SetValueConvert(object objTarget, object objValue)
            { return objTarget; }

        public object EnterValue(object objTarget)
            { return null; }
        #endregion // IValueAccessor Members
        }
    }
