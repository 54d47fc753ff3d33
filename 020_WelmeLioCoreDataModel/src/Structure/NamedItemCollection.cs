using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// A collection of ListItems that sorts the List when new entries are added based on Item.Name using SortedItemCollection
    /// Use this class to provide a collection of list items that are DataBound to the UI.
    /// </summary>
    public class NamedItemCollection<TID, TItem> : SortedItemCollection<TID, TItem>
        where TID : IEquatable<TID>
        where TItem : class, IListItem<TID>, INamedItem
    {
        /// <summary>
        /// Taken with nameof so a rename of INamedItem.Name keeps this check in step.
        /// </summary>
        private const string NameProperty = nameof(INamedItem.Name);

        /// <summary>
        /// Items are kept sorted by Name with a case-insensitive ordinal comparison, matching the
        /// name lookups below.
        /// </summary>
        public NamedItemCollection() : base(new ItemNameComparer())
        {
        }

        public TItem this[string strName]
        {
            get { return _FindByName(strName); }
        }

        /// <summary>
        /// The exact name is tried first, then " 2", " 3" and so on. For example, with "Item" and
        /// "Item 2" present the new item is "Item 3".
        /// </summary>
        public TItem AddNextName(string strName)
        {
            return AddName(_FindNextName(strName, true));
        }
        /// <summary>
        /// An existing item with the same name, ignoring case, is returned instead of creating a
        /// new one.
        /// </summary>
        public TItem AddName(string strName)
        {
            TItem tItem = _FindByName(strName);
            if (tItem == null)
            {
                tItem = CreateItem(strName);
                if (tItem == null)
                {
                    // Subclasses must override CreateItem; the base returns null, which ends here.
                    throw new ArgumentNullException("CreateItem needs to be overridden and return a valid entry.");
                }
                _Add(tItem);
            }
            return tItem;
        }
        /// <summary>
        /// Every name is created and added before this returns; the result lists each item in
        /// order. Names are split on commas and trimmed; a name that trims to empty reaches
        /// CreateItem and the empty-name check.
        /// </summary>
        public IEnumerable<TItem> AddNames(string strNames)
        {
            int intCount = 0;
            string[] lstNames = strNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<TItem> lstItems = new List<TItem>();
            foreach (string strName in lstNames)
            {
                string strGiveName = strName.Trim();
                TItem tItem = _FindByName(strGiveName);
                if (tItem == null)
                {
                    tItem = CreateItem(strGiveName);
                    if (tItem == null)
                    {
                        throw new ArgumentNullException("CreateItem needs to be overridden and return a valid entry.");
                    }
                    _Add(tItem);
                    intCount++;
                }
                lstItems.Add(tItem);
            }
            return lstItems;
        }
        /// <summary>
        /// Remove an item by name
        /// </summary>
        /// <param name="strName">The name of the entry to remove</param>
        /// <returns>Whether the item was removed</returns>
        public bool RemoveName(string strName)
        {
            int intIndex = _IndexByName(strName);
            if(intIndex != -1)
            {
                _RemoveAt(intIndex);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Find the index of an item via it's name
        /// </summary>
        /// <param name="strName">The name to check for</param>
        /// <returns>Index of item or -1 if not found</returns>
        public int IndexOfName(string strName)
        {
            return _IndexByName(strName);
        }
        /// <summary>
        /// See if the collection contains the item name
        /// </summary>
        /// <param name="strName">The item name to check for</param>
        /// <returns>If name is in collection</returns>
        public bool ContainsName(string strName)
        {
            return _IndexByName(strName) != -1;
        }

        protected virtual TItem CreateItem(string strName)
        {
            return null;
        }
        /// <summary>
        /// An empty property name means an add; both adds and Name changes must give a non-empty
        /// name that no other ID holds, ignoring case.
        /// </summary>
        protected override bool OnEntryEdited(TItem item, string strChangedProperty)
        {
            // If the Name has changed, do a couple of checks
            if (string.IsNullOrEmpty(strChangedProperty) || strChangedProperty == NameProperty)
            {
                if (string.IsNullOrEmpty(item.Name))
                {
                    throw new ArgumentException("An Item cannot have an empty name", NameProperty);
                }
                // Check if other items have the same name
                if (IndexOf((o) => { return !object.Equals(item.ID, o.ID) && string.Compare(item.Name, o.Name, StringComparison.OrdinalIgnoreCase) == 0; }) != -1)
                {
                    throw new ArgumentException("An Item with name '" + item.Name + "' already exists on the collection", NameProperty);
                }
            }
            // The base result decides whether a Change notification is sent.
            return base.OnEntryEdited(item, strChangedProperty);
        }
        private TItem _FindByName(string strName)
        {
            return Find((o) => { return string.Compare(strName, o.Name, StringComparison.OrdinalIgnoreCase) == 0; });
        }
        private int _IndexByName(string strName)
        {
            return IndexOf((o) => { return string.Compare(strName, o.Name, StringComparison.OrdinalIgnoreCase) == 0; });
        }
        private string _FindNextName(string strName, bool bTryOrigional)
        {
            string strTest;
            int intOrdinal;

            if (bTryOrigional)
            {
                // Starting at 2 means the plain name is treated as the first, so the first
                // numbered copy is "Name 2".
                intOrdinal = 2;
                strTest = strName;
            }
            else
            {
                intOrdinal = 1;
                // Try the lowest number that hasn't been used first
                strTest = string.Format("{0} {1}", strName, intOrdinal++);
            }
            // Every check is a linear scan by name, so with n copies this costs about n squared
            // comparisons.
            while (ContainsName(strTest))
            {
                strTest = string.Format("{0} {1}", strName, intOrdinal++);
            }
            return strTest;
        }
        private class ItemNameComparer : IComparer<TItem>
        {
            public int Compare(TItem x, TItem y)
            {
                return String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
