using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.Tree.Record.Events;

namespace WelmeLio.Core.Collections.Tree.Record.Interface;

/// <summary>
/// TreeRoot Interface
/// </summary>
public interface ITreeRoot<TID, TItem> :
    ITreeNode<TreeLeaf<TID, TItem>> where TItem : ITreeItem<TID>, INamedItem
{
    /// <summary>
    /// Event to broadcast of changes have been made to the collection
    /// </summary>
    event TreeChangeEventDelegate<TID, TItem>? TreeChanged;

    /// <summary>
    /// Occurs when a leaf is opening (expanding)
    /// </summary>
	event TreeLeafOpeningEventDelegate<TID, TItem>? TreeLeafOpening;

    /// <summary>
    /// Load a fresh tree
    /// </summary>
    /// <param name="enumItems">List of Items to fill the tree with</param>
    void Load(IEnumerable<TItem> enumItems, Action<TItem, TItem>? actionUpdate);
}
