/*
 * Acts as a value accessor that reads null, ignores every write by returning the target untouched,
 * and reports itself read-only with an empty name. It still carries a type's metadata, so callers
 * that consult ReturnType see the expected type; ObjectAccessorCache hands these out through
 * CreateNullAccessor.
 */
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Accessor.MemberAcessors
{
  public class NullAccessor : IValueAccessor
  {
    #region Private Fields

    private readonly ObjectAccessorCache _accessorCache;
    private readonly TypeMeta _typeMeta;

    #endregion

    #region Internal Constructor

    internal NullAccessor(ObjectAccessorCache accessorCache, TypeMeta typeMeta)
    {
      _accessorCache = accessorCache;
      _typeMeta = typeMeta;
    }

    #endregion

    #region Public Properties

    public ObjectAccessorCache Cache
    {
      get { return _accessorCache; }
    }

    public string Name
    {
      get { return string.Empty; }
    }

    public TypeMeta ReturnType
    {
      get { return _typeMeta; }
    }

    public bool ReadOnly
    {
      get { return true; }
    }

    #endregion

    #region Public Methods

    public object GetValue(object objSource)
    {
      return null;
    }

    public object SetValue(object objTarget, object objValue)
    {
      return objTarget;
    }

    public object SetValueConvert(object objTarget, object objValue)
    {
      return objTarget;
    }

    /// <summary>
    /// No instance is ever created here, unlike MemberAccessor.EnterValue.
    /// </summary>
    public object EnterValue(object objTarget)
    {
      return null;
    }

    #endregion
  }
}
