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
        /// Stands in where no real member exists. Every operation is a no-op that returns null, and
        /// it always reports itself read-only.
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
        /// Returns null rather than the target, unlike MemberAccessor on a read-only member, which
        /// returns the target.
        /// </summary>
        public object SetValue(object objTarget, object objValue)
            { return null; }

        public object SetValueConvert(object objTarget, object objValue)
            { return null; }

        public object EnterValue(object objTarget)
            { return null; }
        #endregion // IValueAccessor Members
        }
    }
