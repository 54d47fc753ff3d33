namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to allow tree controls to be used for the ITreeCollection
/// </summary>
/// <typeparam name="TItem"></typeparam>
public interface ITreeNode<TItem>
{
    /// <summary>
    /// Name
    /// </summary>
    string? Name { get; }

    /// <summary>
    /// Childred
    /// </summary>
    IObservableCollectionIndexed<TItem> Children { get; }
}
