/*
 * Binds one parameterless instance property of the owning accessor's type to the shared
 * member-access code. The getter and setter delegates are built from the property and the owner's
 * type when the base class first asks for them.
 */
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using System;
using System.Reflection;
using static WelmeLio.Core.Text.SerialObject.Accessor.Common.Compiled;

namespace WelmeLio.Core.Text.SerialObject.Accessor.MemberAcessors
{
  public class PropertyAccessor : MemberAccessor 
  {
    #region Private Properties

    private readonly PropertyInfo _propertyInfo;

    #endregion

    #region Constructor
    
    internal PropertyAccessor(IObjectAccessor objectAccessor, PropertyInfo propertyInfo)
      : base(objectAccessor, propertyInfo.PropertyType)
    {
      _propertyInfo = propertyInfo;
    }
    
    #endregion

    #region Public Properties

    public override string Name
    {
      get { return _propertyInfo.Name; }
    }

    #endregion

    #region Methods

    protected override GenericGetter CreateGetter(Type typeObject)
    {
      return CreateGetMethod(Parent.ObjectType.Type, _propertyInfo);
    }

    /// <summary>
    /// A null result is passed up to the base and makes this member read-only.
    /// </summary>
    protected override GenericSetter CreateSetter(Type typeObject)
    {
      return CreateSetMethod(Parent.ObjectType.Type, _propertyInfo);
    }

    #endregion
  }
}
