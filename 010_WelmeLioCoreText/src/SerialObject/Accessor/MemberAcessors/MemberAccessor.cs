/*
 * Provides get, set, convert-and-set and get-or-create operations for one named member of an
 * object type; subclasses supply only the name and the factories for getter and setter delegates.
 * Each delegate is built on first use and cached for the accessor's lifetime. A setter that cannot
 * be built becomes EmptySetter, and that is what ReadOnly reports. The member type's metadata is
 * fetched from the owning accessor's cache at construction and drives conversion and instance
 * creation.
 */
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using System;
using System.Reflection;
using static WelmeLio.Core.Text.SerialObject.Accessor.Common.Compiled;

namespace WelmeLio.Core.Text.SerialObject.Accessor.MemberAcessors
{
  public abstract class MemberAccessor : IValueAccessor
  {
    #region Private Properties

    private readonly IObjectAccessor _objectAccessor;
    /// <summary>
    /// Metadata of the member's declared type; its Return unwraps Nullable, so an int? member has
    /// incoming values converted to int.
    /// </summary>
    private readonly TypeMeta _typeMetaReturn;

    private GenericGetter _genericGetter;
    private GenericSetter _genericSetter;

    #endregion

    #region Abstract

    public abstract string Name { get; }

    protected abstract GenericGetter CreateGetter(Type typeObject);

    protected abstract GenericSetter CreateSetter(Type typeObject);

    #endregion

    #region Constructor
    
    protected MemberAccessor(IObjectAccessor objectAccessor, Type typeReturn)
    {
      _objectAccessor = objectAccessor;
      _typeMetaReturn = _objectAccessor.Cache.MetaCache[typeReturn];
    }
    
    #endregion

    #region Public Properties

    public ObjectAccessorCache Cache
    {
      get { return _objectAccessor.Cache; }
    }

    public TypeMeta ReturnType
    {
      get { return _typeMetaReturn; }
    }

    public bool ReadOnly
    {
      // Reading ReadOnly forces the setter to be built, so it also serves as setter
      // initialisation.
      get { _CheckSetter(); return _genericSetter == EmptySetter; }
    }

    protected IObjectAccessor Parent
    {
      get { return _objectAccessor; }
    }

    #endregion

    #region Methods

    public object GetValue(object objSource)
    {
      _CheckGetter();

      try
      {
        return _genericGetter(objSource);
      }
      catch (Exception)
      {
        throw;
      }
    }

    public object SetValue(object objTarget, object objValue)    //  Returns objTarget
    {
      _CheckSetter();

      try
      {
        return _genericSetter(objTarget, objValue);
      }
      catch (Exception)
      {
        throw;
      }
    }

    public object SetValueConvert(object objTarget, object objValue)    //  Returns objTarget
    {
      _CheckSetter();
      // Read-only members skip conversion and hand back the target unchanged, so a value that
      // could not be converted raises nothing here.
      if (_genericSetter == EmptySetter)
        return objTarget;

      objValue = WelmeLio.Core.Common.Conversion.ConvertType(_typeMetaReturn.Return, objValue);
      try
      {
        return _genericSetter(objTarget, objValue);
      }
      catch (Exception)
      {
        throw;
      }
    }

    public object EnterValue(object objTarget)    //  Returns existing or replacement object
    {
      object objReturn = null;

      _CheckGetter();
      try
      {
        objReturn = _genericGetter(objTarget);
      }
      catch (Exception)
      {
        throw;
      }

      // ReadOnly runs _CheckSetter, so the setter used below is already built. An existing
      // non-null value is returned as is, and nothing is created for non-createable types such as
      // interfaces, enums or primitives.
      if (objReturn == null && _typeMetaReturn.IsCreateable && !ReadOnly)
      {
        objReturn = _objectAccessor.Cache[_typeMetaReturn.Type].CreateInstance();
        try
        {
          // A struct owner is set on a new boxed copy, so its fields are copied back into the
          // caller's box to keep the created instance there.
          object objOwner = _genericSetter(objTarget, objReturn);
          if (objOwner != objTarget)
            foreach (FieldInfo fieldInfo in objTarget.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
              fieldInfo.SetValue(objTarget, fieldInfo.GetValue(objOwner));
        }
        catch (Exception)
        {
          throw;
        }
      }

      return objReturn;
    }

    #endregion

    #region Private Methods

    private void _CheckGetter()
    {
      // Built once; a null from the subclass is replaced by EmptyGetter, so later calls never try
      // to rebuild it.
      if (_genericGetter == null)
        _genericGetter = CreateGetter(_objectAccessor.ObjectType.Type) ?? EmptyGetter;
    }

    private void _CheckSetter()
    {
      if (_genericSetter == null)
        _genericSetter = CreateSetter(_objectAccessor.ObjectType.Type) ?? EmptySetter;
    }

    #endregion
  }
}
