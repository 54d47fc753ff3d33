/*
 * Two event delegate types used by ITreeRoot; each gets the concrete TreeRoot as sender and a
 * typed args object, and each has the same TItem constraints as ITreeRoot.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure.Events
{
    public delegate void TreeChangeEventDelegate<TID, TItem>(TreeRoot<TID, TItem> sender, TreeChangeEventEventArgs<TID, TItem> args) where TItem : ITreeItem<TID>, WelmeLio.Core.Collections.Interfaces.INamedItem;
    public delegate void TreeLeafOpeningEventDelegate<TID, TItem>(TreeRoot<TID, TItem> sender, TreeLeafOpeningEventEventArgs<TID, TItem> args) where TItem : ITreeItem<TID>, WelmeLio.Core.Collections.Interfaces.INamedItem;
}
