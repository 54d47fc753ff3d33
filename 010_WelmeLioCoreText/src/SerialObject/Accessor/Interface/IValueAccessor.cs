namespace WelmeLio.Core.Text.SerialObject.Accessor.Interface;

/// <summary>
/// Makes reading and writing values to objects safe using setter/field setup and Get/Read only... a full range
/// </summary>
public interface IValueAccessor
{
    ObjectAccessorCache Cache
    {
        get;
    }

    string Name
    {
        get;
    }

    TypeMeta ReturnType
    {
        get;
    }

    bool ReadOnly
    {
        get;
    }

    object GetValue(object objSource);
    /// <summary>
    /// The object is returned, so callers can use the result after assigning.
    /// </summary>
    object SetValue(object objTarget, object objValue);

    /// <summary>
    /// Call set value with convert - mostly for basic assignments 
    /// </summary>
    object SetValueConvert(object objTarget, object objValue);

    //Call GetValue - but implicitly construct if need be
    object EnterValue(object objTarget);
}
