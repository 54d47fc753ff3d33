/*
 * Supplies MemberAccessor with compiled getter and setter delegates for one field, along with the
 * field's name and type. The base class decides when to build them.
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
    public class FieldAccessor : MemberAccessor
        {
        #region Private Members and Constructor
        private readonly FieldInfo _fieldInfo;

        /// <summary>
        /// The field's declared type becomes ReturnType through the base constructor.
        /// </summary>
        internal FieldAccessor(IObjectAccessor objectAccessor, FieldInfo fieldInfo)
            : base(objectAccessor, fieldInfo.FieldType)
            {
            _fieldInfo = fieldInfo;
            }
        #endregion // Constructor

        #region Public Members
        public override string Name
            {
            get { return _fieldInfo.Name; }
            }
        #endregion // Public Members

        #region Implement MemberAccessor
        /// <summary>
        /// Built against the parent accessor's object type, the same type MemberAccessor passes as
        /// typeObject, so the two agree.
        /// </summary>
        protected override GenericGetter CreateGetter(Type typeObject)
            { return Common.Compiled.CreateGetField(this.Parent.ObjectType.Type, _fieldInfo); }

        /// <summary>
        /// Called once from MemberAccessor; a null result there becomes EmptySetter and marks the
        /// member read-only.
        /// </summary>
        protected override GenericSetter CreateSetter(Type typeObject)
            { return Common.Compiled.CreateSetField(this.Parent.ObjectType.Type, _fieldInfo); }
        #endregion // Implement MemberAccessor
        }
    }
