namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to provide synchronising of items within a observable indexed collection
/// </summary>
public interface ISyncableCollectionIndexed<T> : IObservableCollectionIndexed<T>
{
    /// <summary>
    /// Adds a new element to the end of the indexed collection.
    /// </summary>
    /// <param name="tItem">Item to add to collection</param>
    int Add(T tItem);

    /// <summary>
    /// Inserts a new element at a specific position in the collection.
    /// </summary>
    /// <param name="index">The index at which the element tItem is to be inserted.</param>
    /// <param name="tItem">Item to add to collection</param>
    void Insert(int index, T tItem);

    /// <summary>
    /// Removes the first occurrence of a specific value from the collection.
    /// </summary>
    /// <param name="tItem">Item to remove</param>
    /// <returns></returns>
    bool Remove(T tItem);

    /// <summary>
    /// Removes the element at a specific position in the indexed collection
    /// </summary>
    /// <param name="index"></param>
    void RemoveAt(int index);

    /// <summary>
    /// Removes all elements from the collection.
    /// </summary>
	/// <remarks>Class has To handle what happens if no item is present</remarks>
	bool Clear();
}
