namespace WelmeLio.Core.Collections.Events;

/// <summary>
/// Event Args that are tracked to changes made within a collection
/// </summary>
/// <typeparam name="T"></typeparam>
public class CollectionChangeEventEventArgs<T>
{
    /// <summary>
    /// Both fields are set once in the constructor and never change, so a handler cannot alter what
    /// later handlers see.
    /// </summary>
    private readonly Constant.CollectionChangeAction _collectionChangeAction;
    private readonly T _tItem;

    /// <summary>
    /// Track what happens to a collection
    /// </summary>
    /// <param name="collectionChangeAction">Action that was performed on the collection</param>
    /// <param name="tItem">Item that was affected</param>
    public CollectionChangeEventEventArgs(Constant.CollectionChangeAction collectionChangeAction, T tItem)
	{
        // The item is stored as given; for a reference type later changes to it show through Item.
        _collectionChangeAction = collectionChangeAction;
	    _tItem = tItem;
	}

    /// <summary>
    /// Action that was performed on the collection
    /// </summary>
    public Constant.CollectionChangeAction ChangeAction { get { return _collectionChangeAction; } }
	
    /// <summary>
    /// Item that was affected
    /// </summary>
	public T Item { get { return _tItem; } }
}
