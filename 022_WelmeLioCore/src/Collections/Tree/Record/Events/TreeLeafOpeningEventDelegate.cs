using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.Collections.Tree.Record.Events;

/// <summary>
/// Tree Leaf Opening Event Handler
/// </summary>
/// <param name="sender"></param>
/// <param name="args"></param>
public delegate void TreeLeafOpeningEventDelegate<TID, TItem>(TreeRoot<TID, TItem> sender, TreeLeafOpeningEventEventArgs<TID, TItem> args)
    where TItem : ITreeItem<TID>, INamedItem;
