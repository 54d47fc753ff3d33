namespace WelmeLio.Core.Text.SerialObject.Accessor.Interface;

/// <summary>
/// Generic Access to a sequential collection of items
/// </summary>
public interface IContainerAccessorDictionary : IContainerAccessor, IAccessor
{
    /// <summary>
    /// Type of the dictionary keys.
    /// </summary>
    TypeMeta KeyType
    {
        get;
    }

    object Item(object objContainer, object objKey);
    /// <summary>
    /// Dictionaries add by key, unlike the key-less Add in the base interface.
    /// </summary>
    void Add(object objContainer, object objKey, object objValue);
}
