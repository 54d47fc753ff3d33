using System;

namespace WelmeLio.Core.Collections.Events;

/// <summary>
/// Event Args that are tracked to changes made within a indexed collection
/// </summary>
/// <typeparam name="T"></typeparam>
public class CollectionChangeEventIndexedEventArgs<T> : EventArgs
{
    /// <summary>
    /// The action and indexes are fixed at construction, so every subscriber receives the same
    /// values.
    /// </summary>
    private readonly Constant.CollectionChangeAction _collectionChangeAction;
    private readonly int _intIndex;
    /// <summary>
    /// Stays -1 when the two-argument constructor is used, so a negative OtherIndex means no
    /// secondary location was supplied.
    /// </summary>
    private readonly int _intOtherIndex = -1;

    /// <summary>
    /// Track what happens to a indexed collection
    /// </summary>
    /// <param name="collectionChangeAction">Action that was performed on the collection</param>
    /// <param name="intIndex">Index of which the item was affected</param>
    public CollectionChangeEventIndexedEventArgs(Constant.CollectionChangeAction collectionChangeAction, int intIndex)
	{
        // OtherIndex is left at -1 here; only the three-argument overload records a second
        // position.
        _collectionChangeAction = collectionChangeAction;
	    _intIndex = intIndex;
	}

    /// <summary>
    /// Track what happens to a indexed collection
    /// </summary>
    /// <param name="collectionChangeAction">Action that was performed on the collection</param>
    /// <param name="intIndex">Index of which the item was affected</param>
    /// <param name="intOtherIndex">
    /// 	<para>Index for the supporting index</para>
    /// 	<para>1) Move To Index the item has been moved to</para>
    /// </param>
    public CollectionChangeEventIndexedEventArgs(Constant.CollectionChangeAction collectionChangeAction, int intIndex, int intOtherIndex)
    {
        _collectionChangeAction = collectionChangeAction;
        _intIndex = intIndex;
	    // For a move this holds the destination, while Index holds the position the item came
	    // from.
	    _intOtherIndex = intOtherIndex;
    }

    /// <summary>
    /// Action that was performed on the collection
    /// </summary>
    public Constant.CollectionChangeAction ChangeAction { get { return _collectionChangeAction; } }

    /// <summary>
    /// The Index the Item was placed
    /// </summary>
    public int Index { get { return _intIndex; } }

    /// <summary>
    /// Index of secondry location affected
    /// </summary>
    public int OtherIndex { get { return _intOtherIndex; } }
}
