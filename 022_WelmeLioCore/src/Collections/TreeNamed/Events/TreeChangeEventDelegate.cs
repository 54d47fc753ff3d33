namespace WelmeLio.Core.Collections.TreeNamed.Events
{
   /// <summary>
   /// Represents a method that will handle a change in a named tree.
   /// </summary>
   /// <param name="sender">The event source.</param>
   /// <param name="args">A <see cref="TreeChangeEventEventArgs{TItem}"/> that contains the event data.</param>
   public delegate void TreeChangeEventDelegate<TItem>(TreeRoot<TItem> sender, TreeChangeEventEventArgs<TItem> args);
}
