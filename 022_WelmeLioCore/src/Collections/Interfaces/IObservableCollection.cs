using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;


namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to allow collections to broadcast to willing subscribers about changes - fronts a list which is not directly available to derived classes
/// </summary>
public interface IObservableCollection<T> : IEnumerable<T>
{
    /// <summary>
    /// Event to broadcast of changes have been made to the collection
    /// </summary>
    event CollectionChangeEventDelegate<T>? CollectionChanged;
}
