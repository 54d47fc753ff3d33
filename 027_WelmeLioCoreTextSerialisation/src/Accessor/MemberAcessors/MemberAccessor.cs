/*
 * Reads and writes one member of an object through delegates built by a derived class, creating
 * each only on first use and caching it. _CheckGetter and _CheckSetter run before a delegate is
 * invoked; each replaces a null from CreateGetter or CreateSetter with the Compiled empty
 * delegate, which also serves as the read-only marker. Setting returns the owner object from the
 * setter, and EnterValue combines a get, an optional create and a set to fill a null member before
 * the caller descends into it.
 */
using System;
using System.Reflection;
using static WelmeLio.Core.Text.Serialisation.Accessor.Common.Compiled;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Accessor.MemberAcessors
    {
    /// <summary>
    /// A Common.Compiled expression based property pointer.
    /// </summary>
    public abstract class MemberAccessor : IValueAccessor
        {
        #region Private Members and Constructor
        private readonly IObjectAccessor _objectAccessor;
        private readonly TypeMeta _typeMetaReturn;
        /// <summary>
        /// Both stay null until first use and are never null afterwards.
        /// </summary>
        private GenericGetter _genericGetter = null;
        private GenericSetter _genericSetter = null;

        protected MemberAccessor(IObjectAccessor objectAccessor, Type typeReturn)
            {
            _objectAccessor = objectAccessor;
            _typeMetaReturn = _objectAccessor.Cache.MetaCache[typeReturn];
            }
        #endregion // Constructor

        #region IValueAccessor Members
        public ObjectAccessorCache Cache
            { get { return _objectAccessor.Cache; } }

        public abstract string Name
            { get; }

        public TypeMeta ReturnType
            { get { return _typeMetaReturn; } }

        public bool ReadOnly
            {
            get
                {
                _CheckSetter();
                // A reference comparison with the shared EmptySetter; reading this property builds
                // the setter if it is not built yet.
                return (_genericSetter == EmptySetter);
                }
            }

        protected IObjectAccessor Parent
            { get { return _objectAccessor; } }

        public object GetValue(object objSource)
            {
            _CheckGetter();

            try
                { return _genericGetter(objSource); }
            catch (Exception )
                { throw; }
            }

        /// <summary>
        /// Returns what the setter returns, which for a struct owner can be a new boxed copy, so
        /// callers must keep that result.
        /// </summary>
        public object SetValue(object objTarget, object objValue)
            {
            _CheckSetter();

            try
                { return _genericSetter(objTarget, objValue); }
            catch (Exception )
                { throw; }
            }

        public object SetValueConvert(object objTarget, object objValue)
            {
            _CheckSetter();
            // No conversion is attempted for a read-only member, and the target comes back
            // unchanged.
            if (_genericSetter == EmptySetter)
                {
                return objTarget;
                }

            // Converts to Return, which unwraps Nullable<T>: for an int? member the value is
            // converted to int before being set.
            objValue = Shared.Conversion.ConvertType(_typeMetaReturn.Return, objValue);

            try
                { return _genericSetter(objTarget, objValue); }
            catch (Exception)
                { throw; }
            }

        public object EnterValue(object objTarget)
            {
            object objValue = null;
            _CheckGetter();

            try
                { objValue = _genericGetter(objTarget); }
            catch (Exception)
                { throw; }

            // Creates a value only when the current one is null, the type has the Class or Struct
            // flag and a setter exists; otherwise the current value, possibly null, is returned.
            if (objValue == null && _typeMetaReturn.IsCreateable && !ReadOnly)
                {
                // The instance comes from the cache's accessor for the member's declared type.
                objValue = _objectAccessor.Cache[_typeMetaReturn.Type].CreateInstance();
                try
                    {
                    // A struct owner is set on a new boxed copy, so its fields are copied back into
                    // the caller's box to keep the created instance there.
                    object objOwner = _genericSetter(objTarget, objValue);
                    // When the setter hands back the same reference nothing is copied; otherwise
                    // every instance field, public or not, of the returned owner is written into
                    // objTarget.
                    if (objOwner != objTarget)
                        foreach (FieldInfo fieldInfo in objTarget.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                            fieldInfo.SetValue(objTarget, fieldInfo.GetValue(objOwner));
                    }
                catch (Exception)
                    { throw; }
                }
            return objValue;
            }
        #endregion // IValueAccessor Members

        #region MemberAccessor Members
        protected abstract GenericGetter CreateGetter(Type typeObject);

        protected abstract GenericSetter CreateSetter(Type typeObject);
        #endregion // MemberAccessor Members

        #region Private Members
        private void _CheckGetter()
            {
            if (_genericGetter == null)
                {
                // The empty getter stands in when the derived class returns no getter, so later
                // calls skip this build.
                _genericGetter = CreateGetter(_objectAccessor.ObjectType.Type) ?? EmptyGetter;
                }
            }

        private void _CheckSetter()
            {
            if (_genericSetter == null)
                {
                _genericSetter = CreateSetter(_objectAccessor.ObjectType.Type) ?? EmptySetter;
                }
            }
        #endregion // Private Members
        }
    }
