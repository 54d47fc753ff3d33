using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.Tree.Keyed.Events;

/// <summary>
/// Tree Change Event Handler
/// </summary>
/// <param name="sender"></param>
/// <param name="args"></param>
public delegate void TreeChangeEventDelegate<TID, TItem>(TreeRoot<TID, TItem> sender, TreeChangeEventEventArgs<TID, TItem> args) where TItem : IIdenifiable<TID>;
