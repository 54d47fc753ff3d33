/*
 * Binds one field of the owning accessor's type to the shared member-access code. The base class
 * asks CreateGetter and CreateSetter once each, on first use, and caches the delegates built here
 * from the field and the owner's type.
 */
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using System;
using System.Reflection;
using static WelmeLio.Core.Text.SerialObject.Accessor.Common.Compiled;

namespace WelmeLio.Core.Text.SerialObject.Accessor.MemberAcessors
{
  public class FieldAccessor : MemberAccessor
  {
    #region Private Properties

    private readonly FieldInfo _fieldInfo;

    #endregion

    #region Constructor

    internal FieldAccessor(IObjectAccessor objectAccessor, FieldInfo fieldInfo)
      : base(objectAccessor, fieldInfo.FieldType)
    {
      _fieldInfo = fieldInfo;
    }

    #endregion

    #region Public Properties

    public override string Name
    {
      get { return _fieldInfo.Name; }
    }
    
    #endregion

    #region Methods

    /// <summary>
    /// A null result here makes the base substitute the empty getter.
    /// </summary>
    protected override GenericGetter CreateGetter(Type typeObject)
    {
      return CreateGetField(Parent.ObjectType.Type, _fieldInfo);
    }

    protected override GenericSetter CreateSetter(Type typeObject)
    {
      return CreateSetField(Parent.ObjectType.Type, _fieldInfo);
    }

    #endregion
  }
}
