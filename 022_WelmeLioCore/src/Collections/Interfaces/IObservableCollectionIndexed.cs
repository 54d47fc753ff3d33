using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;


namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to allow indexed collections to broadcast to willing subscribers about changes - fronts a list which is not directly available to derived classes
/// </summary>
public interface IObservableCollectionIndexed<T> : IEnumerable<T>
{
    /// <summary>
    /// Event to broadcast of changes have been made to the collection
    /// </summary>
    event CollectionChangeEventIndexedDelegate<T>? CollectionChanged;

    /// <summary>
    /// Holds the number of items in the collection
    /// </summary>
    int Count { get; }

	/// <summary>
	/// Returns the element at the current index
	/// </summary>
	T this[int index] { get; }

}
