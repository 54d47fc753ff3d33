using WelmeLio.Windows.COMWrapper.Shared;
using static WelmeLio.Windows.COMWrapper.Shared.ComHelpers;
using WelmeLio.Windows.COMWrapper.Outlook.Common;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// Provides a wrapper class through which programmers can work with an 
    /// <see cref="Items"/> that represents a collection of Outlook item objects.
    /// </summary>
    public class OutlookItemCollection : ComObject
    {
        /// <summary>
        /// Returns an <see cref="OutlookItemCollection"/> instance that wraps the 
        /// specified COM object.
        /// </summary>
        /// <param name="com">The COM <see cref="Items"/> that the instance will wrap.</param>
        public OutlookItemCollection(object com) : base(com) { }
        /// <summary>
        /// Returns the underlying COM object casted into an <see cref="Items"/> object
        /// so that it can be worked with using intellisense.
        /// </summary>
        private Items _items { get { return (Items)CObject; } }
        /// <summary>
        /// Evaluates to the number of items in the collection.
        /// </summary>
        public int Count => Binder.Count;
        /// <summary>
        /// Returns the item at the specified index wrapped as an 
        /// OutlookMailItem.
        /// </summary>
        /// <param name="index">The 1-based index of the item that is desired.</param>
        public OutlookMailItem this[int index] => Wrap<OutlookMailItem>(Binder[index]);
        /// <summary>
        /// Gets the first item in the collection. Use <see cref="GetNext"/> to iterate through the 
        /// remainder of items in the collection.
        /// </summary>
        /// <returns><see cref="OutlookMailItem"/> objects representing the Outlook messages in the collection.</returns>
        public OutlookMailItem GetFirst()
        {
            // Calling this resets the shared cursor to the start, so any walk already in progress
            // over this collection restarts from the beginning.
            return Wrap<OutlookMailItem>(Binder.GetFirst());
        }
        /// <summary>
        /// Gets the next item in the collection.
        /// </summary>
        /// <returns><see cref="OutlookMailItem"/> objects representing the Outlook messages in the collection.</returns>
        public OutlookMailItem GetNext()
        {
            // The position advanced here is kept by the underlying collection, not by this
            // wrapper, so GetFirst must be called before the first GetNext. Every caller walking
            // the same collection shares one cursor, so interleaved walks skip items.
            return Wrap<OutlookMailItem>(Binder.GetNext());
        }

        /// <summary>
        /// Applies a filter to the collection so that it only includes items
        /// matching the filter. 
        /// </summary>
        /// <param name="filter">The filter rules by which to perform the restriction.</param>
        /// <returns>A new filtered collection. Use <see cref="OutlookItemCollection.GetFirst"/> to start
        /// at the beginning of the filtered collection.</returns>
        public OutlookItemCollection Restrict(string filter)
        {
            // The filtered result is a separate collection with its own cursor, so walking it
            // leaves this collection's position unchanged. Restrict can be called on the result
            // again to narrow it further.
            return Wrap<OutlookItemCollection>(Binder.Restrict(filter));
        }
    }
}
