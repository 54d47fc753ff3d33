namespace WelmeLio.Core.Collections.Tree.Named.Events;

/// <summary>
/// Tree Change Event Handler
/// </summary>
/// <param name="sender"></param>
/// <param name="args"></param>
public delegate void TreeChangeEventDelegate<TItem>(TreeRoot<TItem> sender, TreeChangeEventEventArgs<TItem> args);
