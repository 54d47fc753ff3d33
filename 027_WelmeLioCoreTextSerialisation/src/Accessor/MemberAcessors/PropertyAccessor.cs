/*
 * Supplies MemberAccessor with compiled getter and setter delegates for one property, built from
 * the PropertyInfo against the parent's object type. If either factory returns null, the base
 * substitutes its empty delegate and, for the setter, reports the member read-only.
 */
using System;
using static WelmeLio.Core.Text.Serialisation.Accessor.Common.Compiled;
using System.Reflection;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Accessor.MemberAcessors
    {
    /// <summary>
    /// A Common.Compiled expression based property pointer.
    /// </summary>
    public class PropertyAccessor : MemberAccessor
        {
        #region Private Members and Constructor
        private readonly PropertyInfo _propertyInfo;

        /// <summary>
        /// The property's declared type becomes ReturnType through the base constructor.
        /// </summary>
        internal PropertyAccessor(IObjectAccessor objectAccessor, PropertyInfo propertyInfo)
            : base(objectAccessor, propertyInfo.PropertyType)
            {
            _propertyInfo = propertyInfo;
            }
        #endregion // Constructor

        #region Public Members
        public override string Name
            {
            get { return _propertyInfo.Name; }
            }
        #endregion // Public Members

        #region Implement MemberAccessor
        /// <summary>
        /// Uses the property-method factories where FieldAccessor uses the field ones, and builds
        /// against Parent.ObjectType.Type, the same type MemberAccessor passes as typeObject.
        /// </summary>
        protected override GenericGetter CreateGetter(Type typeObject)
            { return Common.Compiled.CreateGetMethod(this.Parent.ObjectType.Type, _propertyInfo); }

        /// <summary>
        /// Called once by MemberAccessor._CheckSetter, and its result is cached there, so the
        /// factory runs at most once per accessor.
        /// </summary>
        protected override GenericSetter CreateSetter(Type typeObject)
            { return Common.Compiled.CreateSetMethod(this.Parent.ObjectType.Type, _propertyInfo); }
        #endregion // Implement MemberAccessor
        }
    }
