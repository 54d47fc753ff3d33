using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.Events;

/// <summary>
/// Delegate to Handle Collection Changes Event
/// </summary>
/// <param name="sender"></param>
/// <param name="args"></param>
public delegate void CollectionChangeEventIndexedDelegate<T>(IObservableCollectionIndexed<T> sender, CollectionChangeEventIndexedEventArgs<T> args);
