using WelmeLio.Core.Collections.Interfaces;


namespace WelmeLio.Core.Collections.TreeKeyed.Events
{
   /// <summary>
   /// Represents a method that will handle a change in a keyed tree.
   /// </summary>
   /// <param name="sender">The event source.</param>
   /// <param name="args">A <see cref="TreeChangeEventEventArgs{TID, TItem}"/> that contains the event data.</param>
   public delegate void TreeChangeEventDelegate<TID, TItem>(TreeRoot<TID, TItem> sender, TreeChangeEventEventArgs<TID, TItem> args)
      where TItem : IIdenifiable<TID>;
}
