namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to provide synchronising of items within an observable sorted collection
/// </summary>
public interface ISyncableCollectionSorted<T> : IObservableCollectionIndexed<T>
{
    /// <summary>
    /// Adds a new element to the end of the sorted collection.
    /// </summary>
    /// <param name="tItem">Item to add to collection</param>
	/// <returns>Index Element has been added</returns>
	int Add(T tItem);

    /// <summary>
    /// Removes the first occurrence of a specific value from the collection.
    /// </summary>
    /// <param name="tItem">Item to remove</param>
    /// <returns></returns>
    bool Remove(T tItem);

    /// <summary>
    /// Removes the element at a specific position in the collection
    /// </summary>
    /// <param name="index"></param>
    void RemoveAt(int index);

    /// <summary>
    /// Removes all elements from the collection.
    /// </summary>
    void Clear();
}
