using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DataStream.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.Common;

namespace DataStream.WPFGUI.WindowView.Main.Model;

/// <summary>
///     Represents a collection of document pages within the MainWindow.
///     Handles adding, removing, and detaching pages, as well as providing enumerable and event-based access.
/// </summary>
public class CenterPageCollection : NotificationObject, INotifyCollectionChanged, IReadOnlyList<IStreamPage>
{
    /// <summary>
    /// Holds the pages in tab order; every change goes through _Add, _Insert, _RemoveAt or _Move so
    /// that CollectionChanged and ChangeCount stay in step with it.
    /// </summary>
    private readonly List<IStreamPage> _lstItems;
    private readonly bool _lockStart;
    /// <summary>
    /// Re-entrancy guard: the start page logic itself adds and removes pages, which would otherwise
    /// trigger _RemoveStart or _CheckStart again.
    /// </summary>
    private bool _checkingStart;
    private int _intChangeCount;
    private readonly Func<IStreamPage> _createStartPage;

    /// <summary>
    ///     Initializes a new instance of the <see cref="CenterPageCollection" /> class.
    /// </summary>
    public CenterPageCollection(Func<IStreamPage> createStartPage)
    {
        _lstItems = [];
        // The factory is only called when the last page leaves, so the list never stays empty
        // after a removal or detach.
        _createStartPage = createStartPage;
    }

    #region IList<IStreamPage> Members

    /// <inheritdoc />
    public int Count => _lstItems.Count;

    /// <summary>
    ///     Hints if the collection was changed.
    /// </summary>
    public int ChangeCount => _intChangeCount;

    /// <inheritdoc />
    public IStreamPage this[int index] => _lstItems[index];

    /// <inheritdoc />
    public IEnumerator<IStreamPage> GetEnumerator()
    {
        return _lstItems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _lstItems.GetEnumerator();
    }

    /// <inheritdoc />
    public int Add(IStreamPage documentPage)
    {
        // Any page that is not a document (such as the start page) is removed before the new page
        // goes in, so the returned index refers to the list after that removal.
        _RemoveStart();
        int intIndex = _Add(documentPage);
        RaisePropertyChanged(nameof(Count));
        return intIndex;
    }

    /// <inheritdoc />
    public int Insert(int index, IStreamPage documentPage)
    {
        // The start page is removed first, so an index counted while it was still shown, past the
        // end of what is left, is taken as the end.
        int intCountBefore = _lstItems.Count;
        _RemoveStart();
        if (index <= intCountBefore && index > _lstItems.Count)
            index = _lstItems.Count;
        _Insert(index, documentPage);
        RaisePropertyChanged(nameof(Count));
        return index;
    }

    /// <summary>
    ///     Removes the specified document page from the collection and disposes it.
    /// </summary>
    /// <param name="documentPage">The <see cref="IStreamPage" /> to remove.</param>
    /// <returns>True if the page was found and removed, otherwise false.</returns>
    public bool Remove(IStreamPage documentPage)
    {
        int index = _lstItems.IndexOf(documentPage);
        if (index != -1)
        {
            _RemoveAt(index);
            // Runs after the removal so that closing the last tab puts a fresh start page in its
            // place.
            _CheckStart();
            RaisePropertyChanged(nameof(Count));
            return true;
        }

        return false;
    }

    /// <summary>
    ///     Removes the document page at the specified index from the collection and disposes it.
    /// </summary>
    /// <param name="index">Index of the page to remove.</param>
    internal void RemoveAt(int index)
    {
        _RemoveAt(index);
        _CheckStart();
        RaisePropertyChanged(nameof(Count));
    }

    /// <summary>
    /// Raises one Remove event per matched page but checks for an empty list only once, at the end;
    /// a filter that matches nothing still raises PropertyChanged for Count.
    /// </summary>
    internal void RemoveAll(Func<IStreamPage, bool> funcFilter)
    {
        // The index only advances when nothing is removed, because a removal shifts the next page
        // into the current slot.
        for (var index = 0; index < _lstItems.Count;)
        {
            var page = _lstItems[index];
            if (funcFilter(page))
            {
                _RemoveAt(index);
            }
            else
            {
                index++;
            }
        }
        _CheckStart();
        RaisePropertyChanged(nameof(Count));
    }

    ///  <summary>
    ///      Moves a document from the indexFrom to the indexTo.
    ///  </summary>
    /// <param name="indexFrom">An integer that hints the original position.</param>
    /// <param name="indexTo">An integer that hints the new position.</param>
    /// <returns>An integer that hints the new position.</returns>
    public int MovePage(int indexFrom, int indexTo)
    {
        return _Move(indexFrom, indexTo);
    }

    /// <summary>
    ///     Detaches the specified document page from the collection without disposing it.
    /// </summary>
    /// <param name="documentPage">The <see cref="IStreamPage" /> to detach.</param>
    /// <returns>True if the page was found and detached, otherwise false.</returns>
    public bool Detach(IStreamPage documentPage)
    {
        int index = _lstItems.IndexOf(documentPage);
        if (index != -1)
        {
            // The page leaves the list but is not disposed, so whoever detaches it takes
            // ownership, for example to show it in another window.
            _RemoveAt(index, false);
            _CheckStart();
            RaisePropertyChanged(nameof(Count));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Searches for a page that has the same file name and is a document page.
    /// </summary>
    /// <param name="fileName">File name to search.</param>
    public IStreamPageDocument? FindFile(string? fileName)
    {
        // Comparison ignores case, so paths differing only in letter case count as the same file;
        // a null fileName matches only pages whose FileName is null.
        return Find<IStreamPageDocument>(item => item is not null && string.Equals(item?.FileName, fileName, StringComparison.OrdinalIgnoreCase));
    }

    public bool ContainsFile(string? fileName)
    {
        return Find<IStreamPageDocument>(item => item is not null && string.Equals(item?.FileName, fileName, StringComparison.OrdinalIgnoreCase)) is not null;
    }

    /// <summary>
    /// Finds the first page matching the predicate.
    /// </summary>
    /// <param name="predCondition">The predicate condition to check.</param>
    /// <typeparam name="TPage">Page type to search.</typeparam>
    /// <returns>The first page matching the condition; otherwise null.</returns>
    public TPage? Find<TPage>(Predicate<TPage> predCondition) where TPage : class, IStreamPage
    {
        // Only pages of type TPage reach the predicate; the others are skipped, not passed as
        // null.
        return Iterate<TPage>().FirstOrDefault(item => predCondition(item));
    }

    /// <summary>
    /// Searches the specified value and returns the zero-based index of the first occurrence within the entire Collection.
    /// </summary>
    /// <param name="item">Item to search.</param>
    /// <returns>Returns positive integer if found item else -1.</returns>
    public int IndexOf(IStreamPage? item)
    {
        if (item is null)
            return -1;

        return _lstItems.IndexOf(item);
    }

    /// <summary>
    /// Iterates all items containing a <typeparamref name="TPage"/>
    /// </summary>
    /// <typeparam name="TPage">Page type to filter.</typeparam>
    /// <returns>A enumeration with items.</returns>
    public IEnumerable<TPage> Iterate<TPage>() where TPage : class, IStreamPage
    {
        for (var index = 0; index < _lstItems.Count; index++)
        {
            if (_lstItems[index] is TPage matchedPage)
                yield return matchedPage;
        }
    }

    #endregion

    #region INotifyCollectionChanged (IObservableCollection) Members

    private event NotifyCollectionChangedEventHandler? _collectionChanged;

    /// <summary>
    ///     Event triggered when the collection changes.
    /// </summary>
    public event NotifyCollectionChangedEventHandler? CollectionChanged
    {
        add => _collectionChanged += value;
        remove => _collectionChanged -= value;
    }

    /// <summary>
    ///     Raises the <see cref="CollectionChanged" /> event.
    /// </summary>
    /// <param name="changeAction">The type of collection change.</param>
    protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
    {
        // The counter goes up even when nobody has subscribed, so ChangeCount reflects every
        // change.
        _intChangeCount++;
        if (_collectionChanged != null)
        {
            var e = new NotifyCollectionChangedEventArgs(changeAction);
            _collectionChanged(this, e);
        }
    }

    /// <summary>
    ///     Raises the <see cref="CollectionChanged" /> event with item information.
    /// </summary>
    /// <param name="changeAction">The type of collection change.</param>
    /// <param name="value">The item affected by the change.</param>
    /// <param name="intIndex">The index at which the change occurred.</param>
    protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, IStreamPage value, int intIndex)
    {
        _intChangeCount++;
        if (_collectionChanged != null)
        {
            var e = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex);
            _collectionChanged(this, e);
        }
    }

    protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, IStreamPage value, int intIndex, int intOldIndex)
    {
        _intChangeCount++;
        if (_collectionChanged != null)
        {
            var e = new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, intOldIndex);
            _collectionChanged(this, e);
        }
    }

    /// <summary>
    ///     Adds an item without notifying a PropertyChanged event for Count.
    /// </summary>
    /// <param name="value">The item whichs needs to be added.</param>
    /// <returns>The index at which the item has been inserted.</returns>
    protected int _Add(IStreamPage value)
    {
        // The index is read before the add, so it equals the new item's position; with 3 pages it
        // is 3.
        int intIndex = _lstItems.Count; // Zero based here
        _lstItems.Add(value);
        OnCollectionChanged(NotifyCollectionChangedAction.Add, value, intIndex);
        return intIndex;
    }

    /// <summary>
    ///     Inserts an item without notifying a PropertyChanged event for Count.
    /// </summary>
    /// <param name="index">The index at which the item will be inserted.</param>
    /// <param name="value">The item which needs to be added.</param>
    /// <returns>The index at which the item has been inserted.</returns>
    protected int _Insert(int index, IStreamPage value)
    {
        _lstItems.Insert(index, value);
        OnCollectionChanged(NotifyCollectionChangedAction.Add, value, index);
        return index;
    }

    /// <summary>
    ///     Removes an item at the given index.
    /// </summary>
    /// <param name="intIndex">An integer which hints the index of the item which should be removed.</param>
    /// <param name="dispose">If the item needs to be disposed as well.</param>
    protected void _RemoveAt(int intIndex, bool dispose = true)
    {
        IStreamPage? item = _lstItems[intIndex];
        _lstItems.RemoveAt(intIndex);
        // The event is raised before Dispose, so handlers still see a live page.
        OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, intIndex);
        if (item is not null && dispose)
            item.Dispose();
    }

    /// <summary>
    /// Bounds are not checked; indexTo is a position in the list after the item is taken out, so
    /// moving from 0 to 2 in five pages puts the item at index 2 of the new order.
    /// </summary>
    public int _Move(int indexFrom, int indexTo)
    {
        if (indexFrom == indexTo)
            return indexTo; 

        var item = _lstItems[indexFrom];
        _lstItems.RemoveAt(indexFrom);
        _lstItems.Insert(indexTo, item);
        
        OnCollectionChanged(NotifyCollectionChangedAction.Move, item, indexTo, indexFrom);
        return indexTo;
    }

    #endregion

    private void _RemoveStart()
    {
        if (_checkingStart)
            return;

        if (_lockStart)
            return;

        _checkingStart = true;
        // Every non-document page is dropped, not only the first one.
        RemoveAll(page => page is not IStreamPageDocument);
        _checkingStart = false;
    }

    private void _CheckStart()
    {
        if (_checkingStart)
        {
            return;
        }

        _checkingStart = true;
        // A start page only ever joins an empty list, and it is added with _Add, so Count is not
        // raised from here.
        if (_lstItems.Count == 0)
        {
            _Add(_createStartPage());
        }

        _checkingStart = false;
    }
}
