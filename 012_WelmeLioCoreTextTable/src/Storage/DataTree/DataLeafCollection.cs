using WelmeLio.Core.TextTable.Storage.DataTree.Interface;
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.DataTree
{
    /// <summary>
    /// A list of leafs or leaf collections in a data tree folder
    /// </summary>
    /// <remarks>Constructor is limited to the owning leaf</remarks>
    public class DataLeafCollection : IEnumerable<DataLeaf>, IItemCollection
    {
        /// <summary>
        /// Our owner
        /// </summary>
        private DataLeaf? _leafOwner;

        /// <summary>
        /// Avoid recursive changes
        /// </summary>
        private bool _bRenaming;

        /// <summary>
        /// Leaf items in the collection
        /// </summary>
        private readonly List<DataLeaf> _lstItems = new List<DataLeaf>();


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="leafOwner">owning leaf</param>
        internal DataLeafCollection(DataLeaf leafOwner)
        {
            _leafOwner = leafOwner;
        }

        /// <summary>
        /// Owner of leaf collection
        /// </summary>
        internal DataLeaf? Owner
        {
            get { return _leafOwner; }
        }

        /// <summary>
        /// Count of children
        /// </summary>
        public int Count
        {
            get { return _lstItems.Count; }
        }

        /// <summary>
        /// Access item by index
        /// </summary>
        /// <param name="intIndex">index to access</param>
        /// <returns>indexed item</returns>
        public DataLeaf this[int intIndex]
        {
            get { return _lstItems[intIndex]; }
        }

        /// <summary>
        /// Find child with name or add new child with name
        /// </summary>
        /// <param name="strName">name to add</param>
        /// <returns>new or found leaf</returns>
        public DataLeaf Add(string strName)
        {
            DataLeaf flFind;
            // Lookup ignores case, so adding "Name" after "name" returns the existing node and
            // keeps the original spelling.
            int intFind = _FindLocation(strName);

            if (intFind < 0)
            {
                flFind = new DataLeaf(this, strName);

                // New names are appended at the end, so list order is insertion order rather than
                // sorted.
                _lstItems.Add(flFind);
            }
            else
            {
                flFind = _lstItems[intFind];
            }

            return flFind;
        }

        /// <summary>
        /// Delete child
        /// </summary>
        /// <param name="flDelete">child to delete</param>
        public void Delete(DataLeaf flDelete)
        {
            Delete(flDelete.Name);
        }

        /// <summary>
        /// Delete child by name
        /// </summary>
        /// <param name="strName">name of child to delete</param>
        public void Delete(string strName)
        {
            int intIndex = IndexOf(strName);

            if (intIndex != -1)
            {
                DeleteAt(intIndex);
            }
        }

        /// <summary>
        /// Delete child by index
        /// </summary>
        /// <param name="intIndex">index to delete</param>
        public void DeleteAt(int intIndex)
        {
            DataLeaf flChild = _lstItems[intIndex];

            _DeleteNode(flChild);

            _lstItems.RemoveAt(intIndex);
        }

        /// <summary>
        /// Delete all child items - recursively
        /// </summary>
        public void DeleteAll()
        {
            if (_lstItems.Count > 0)
            {
                // Each child is emptied recursively and unlinked before the list is cleared, so
                // references held elsewhere no longer reach the tree.
                foreach (DataLeaf flItem in _lstItems)
                {
                    _DeleteNode(flItem);
                }

                _lstItems.Clear();
            }
        }

        /// <summary>
        /// Find child leaf
        /// </summary>
        /// <param name="strName">name to find</param>
        /// <returns>found leaf or null if not found</returns>
        public DataLeaf? Find(string strName)
        {
            int intFind = _FindLocation(strName);

            return intFind < 0 ? null : _lstItems[intFind];
        }

        /// <summary>
        /// Does this collection contain an item with the given value
        /// </summary>
        /// <param name="strName">Name to search for</param>
        /// <returns>true if found</returns>
        public bool Contains(string strName)
        {
            return IndexOf(strName) != -1;
        }

        /// <summary>
        /// Find the location in the list of an item
        /// </summary>
        /// <param name="strName">name to find</param>
        /// <returns>index or -1 if not found</returns>
        public int IndexOf(string strName)
        {
            int intIndex = _FindLocation(strName);

            // _FindLocation already returns -1 when nothing is found, so this mapping leaves the
            // result unchanged.
            return intIndex < 0 ? -1 : intIndex;
        }

        /// <summary>
        /// Get iterator
        /// </summary>
        /// <returns>iterator</returns>
        public IEnumerator<DataLeaf> GetEnumerator()
        {
            IEnumerator enumSourceEx = _lstItems.GetEnumerator();

            while (enumSourceEx.MoveNext())
            {
                yield return (DataLeaf)enumSourceEx.Current!;
            }
        }

        /// <summary>
        /// Generic iterator
        /// </summary>
        /// <returns>generic iterator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }

        /// <summary>
        /// IItemCollection - item count
        /// </summary>
        int IItemCollection.Count
        {
            get { return _lstItems.Count; }
        }

        /// <summary>
        /// IItemCollection - Delete item at index
        /// </summary>
        /// <param name="intIndex">item to delete</param>
        void IItemCollection.DeleteAt(int intIndex)
        {
            DeleteAt(intIndex);
        }

        /// <summary>
        /// IItemCollection - Delete all items
        /// </summary>
        void IItemCollection.DeleteAll()
        {
            DeleteAll();
        }

        /// <summary>
        /// IItemCollection - instruction to unlink from owner
        /// </summary>
        void IItemCollection.Unlink()
        {
            _leafOwner = null;
        }

        /// <summary>
        /// Rename of leaf from subordinate
        /// </summary>
        /// <param name="flChanged">item renamed</param>
        /// <param name="strName">the new name to use (we already have the old name)</param>
        /// <exception cref="ArgumentOutOfRangeException">if name already exists</exception>
        internal void _RenameItem(DataLeaf flChanged, string strName)
        {
            // The guard stops a rename from re-entering while one is already in progress in this
            // collection.
            if (_bRenaming)
            {
                return;
            }

            try
            {
                _bRenaming = true;

                // A case-insensitive match counts as a clash unless it is the node itself, so a
                // rename that only changes case is allowed.
                int intFind = _FindLocation(strName);
                int intFrom;

                if (intFind >= 0 && _lstItems[intFind] != flChanged)
                {
                    throw new ArgumentOutOfRangeException("The name '" + strName + "' already exists in this folder.");
                }

                intFrom = _FindLocation(flChanged.Name);

                _lstItems.RemoveAt(intFrom);
                flChanged._SetName(strName);

                // A clash with another node has already thrown; the renamed item is reinserted at
                // its original position so insertion order is kept.
                intFind = intFrom;

                if (intFind > intFrom)
                {
                    intFind--;
                }

                _lstItems.Insert(intFind, flChanged);
            }
            finally
            {
                _bRenaming = false;
            }
        }

        /// <summary>
        /// Delete a child node and any contained children
        /// </summary>
        /// <param name="leafDelete">child to delete</param>
        private void _DeleteNode(DataLeaf leafDelete)
        {
            if (leafDelete.IsBranch())
            {
                // Subtrees are emptied before unlinking, so deleting a node releases all its
                // descendants.
                leafDelete.Children.DeleteAll();
            }

            if (leafDelete.IsArray())
            {
                leafDelete.Items.DeleteAll();
            }

            leafDelete._Unlink();
        }

        /// <summary>
        /// Find a child by name, case-insensitive
        /// </summary>
        /// <param name="strName">name to find</param>
        /// <returns>index | (-1)</returns>
        private int _FindLocation(string strName)
        {
            // This is a linear scan with ordinal case-insensitive comparison; it returns the first
            // match or -1.
            return _lstItems.FindIndex(item => string.Equals(item.Name, strName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
