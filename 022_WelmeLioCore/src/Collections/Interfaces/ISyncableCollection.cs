namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to provide synchronising of items within a observable collection
/// </summary>
public interface ISyncableCollection<T> : IObservableCollection<T>
{
    /// <summary>
    /// Adds a new element to the end of the collection.
    /// </summary>
    /// <param name="tItem">Item to add to collection</param>
    void Add(T tItem);

    /// <summary>
    /// Removes the first occurrence of a specific value from the collection.
    /// </summary>
    /// <param name="tItem">Item to remove</param>
    /// <returns></returns>
    void Remove(T tItem);

    /// <summary>
    /// Removes all elements from the collection.
    /// </summary>
    void Clear();
}
