using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.DataTree.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataTree;

/// <summary>
/// Array of arrays - used to specify a list of items, each containing children to be enumerated
/// </summary>
/// <remarks>Constructor is limited to the owning leaf</remarks>
public class DataLeafArray : IEnumerable<DataLeafCollection>, IItemCollection
{
    /// <summary>
    /// Our owner
    /// </summary>
    private DataLeaf? _leafOwner;

    /// <summary>
    /// The items within this list, each of which have their own list of children
    /// </summary>
    private readonly List<DataLeafCollection> _lstItems = new List<DataLeafCollection>();


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="leafOwner">owning leaf</param>
    internal DataLeafArray(DataLeaf leafOwner)
    {
        _leafOwner = leafOwner;
    }

    /// <summary>
    /// Owner of item list collection
    /// </summary>
    internal DataLeaf? Owner
    {
        get { return _leafOwner; }
    }

    /// <summary>
    /// Count of items
    /// </summary>
    public int Count
    {
        get { return _lstItems.Count; }
    }

    /// <summary>
    /// Access item by index
    /// </summary>
    /// <param name="intIndex">index to access</param>
    /// <returns>indexed item</returns>
    public DataLeafCollection this[int intIndex]
    {
        get { return _lstItems[intIndex]; }
    }

    /// <summary>
    /// Access the last item in the list
    /// </summary>
    /// <returns>last item | null if no items at time of accessing</returns>
    public DataLeafCollection? LastItem()
    {
        int intEnd = _lstItems.Count - 1;

        return intEnd < 0 ? null : _lstItems[intEnd];
    }

    /// <summary>
    /// Add item
    /// </summary>
    /// <returns>new child collection added</returns>
    public DataLeafCollection Add()
    {
        // The new collection is owned by the array's leaf, not by the array, which is why Parent
        // skips the array level.
        DataLeafCollection flcNode = new DataLeafCollection(_leafOwner!);

        _lstItems.Add(flcNode);

        return flcNode;
    }

    /// <summary>
    /// Delete child by index
    /// </summary>
    /// <param name="intIndex">index to delete</param>
    public void DeleteAt(int intIndex)
    {
        DataLeafCollection flcChild = _lstItems[intIndex];

        // The grandchildren are deleted before the item is unlinked, so the whole subtree is
        // detached.
        flcChild.DeleteAll();
        ((IItemCollection)flcChild).Unlink();

        _lstItems.RemoveAt(intIndex);
    }

    /// <summary>
    /// Delete all child items - recursively
    /// </summary>
    public void DeleteAll()
    {
        if (_lstItems.Count > 0)
        {
            foreach (DataLeafCollection flcItem in _lstItems)
            {
                flcItem.DeleteAll();
                ((IItemCollection)flcItem).Unlink();
            }

            _lstItems.Clear();
        }
    }

    /// <summary>
    /// Get iterator
    /// </summary>
    /// <returns>iterator</returns>
    public IEnumerator<DataLeafCollection> GetEnumerator()
    {
        // The iterator reads the live list, so changing the array while enumerating will throw
        // from the list's version check.
        System.Collections.IEnumerator enumSourceEx = _lstItems.GetEnumerator();

        while (enumSourceEx.MoveNext())
        {
            yield return (DataLeafCollection)enumSourceEx.Current!;
        }
    }

    /// <summary>
    /// Generic iterator
    /// </summary>
    /// <returns>generic iterator</returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _lstItems.GetEnumerator();
    }

    /// <summary>
    /// IItemCollection - item count
    /// </summary>
    int IItemCollection.Count
    {
        get { return _lstItems.Count; }
    }

    /// <summary>
    /// IItemCollection - Delete item at index
    /// </summary>
    /// <param name="intIndex">item to delete</param>
    void IItemCollection.DeleteAt(int intIndex)
    {
        DeleteAt(intIndex);
    }

    /// <summary>
    /// IItemCollection - Delete all items
    /// </summary>
    void IItemCollection.DeleteAll()
    {
        DeleteAll();
    }

    /// <summary>
    /// IItemCollection - instruction to unlink from owner
    /// </summary>
    void IItemCollection.Unlink()
    {
        _leafOwner = null;
    }

    /// <summary>
    /// Add new collection (called from under leaf to make it simpler to create)
    /// </summary>
    /// <param name="leafCollection">collection to add</param>
    /// <returns>added collection</returns>
    internal DataLeafCollection _Add(DataLeafCollection leafCollection)
    {
        // The collection is added as it stands without changing its owner; ChangeToArray relies on
        // that to keep its former children's parent links.
        _lstItems.Add(leafCollection);

        return leafCollection;
    }
}
