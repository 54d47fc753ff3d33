using WelmeLio.Core.TextTable.Storage.DataTree.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.TextTable.Storage.DataTree
{
    /// <summary>
    /// A single node within the data tree
    /// </summary>
    public class DataLeaf
    {
        /// <summary>
        /// Splitter for paths in tree
        /// </summary>
        private static readonly char[] s_acPathSplit = [Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar];

        /// <summary>
        /// Who owns this leaf
        /// </summary>
        private DataLeafCollection? _collectionOwner;

        /// <summary>
        /// The name of this leaf
        /// </summary>
        private string _strName;

        /// <summary>
        /// The leaf's direct value
        /// </summary>
        private object? _objValue;


        /// <summary>
        /// Protected constructor for creating root nodes of data tree
        /// </summary>
        /// <param name="strRootName">name of tree root</param>
        protected DataLeaf(string strRootName)
        {
            _collectionOwner = null;
            _strName = strRootName;
        }

        /// <summary>
        /// Private constructor for creating nodes within tree
        /// </summary>
        /// <param name="flcOwner">Who owns this leaf</param>
        /// <param name="strName">name of this leaf</param>
        internal DataLeaf(DataLeafCollection flcOwner, string strName)
        {
            // Nodes inside the tree are created only by DataLeafCollection, which keeps the owner
            // link and the list in step.
            _collectionOwner = flcOwner;
            _strName = strName;
        }

        /// <summary>
        /// Parent node in the tree
        /// </summary>
        public DataLeaf? Parent
        {
            get { return _collectionOwner?.Owner; }
        }

        /// <summary>
        /// Collection containing this node
        /// </summary>
        public DataLeafCollection? Owner
        {
            get { return _collectionOwner; }
        }

        /// <summary>
        /// Name of this node
        /// </summary>
        public string Name
        {
            get { return _strName; }
            set
            {
                // An ordinal comparison means a case-only rename still goes through the
                // collection, even though its lookups ignore case.
                if (string.CompareOrdinal(_strName, value) != 0)
                {
                    // This throws for a node with no owning collection, such as a root or a
                    // deleted node.
                    _collectionOwner!._RenameItem(this, value);
                }
            }
        }

        /// <summary>
        /// Full leaf path
        /// </summary>
        public string LeafPath
        {
            get { return GetPath(false); }
        }

        /// <summary>
        /// Leaf value - can only have a value if it's a leaf
        /// </summary>
        public string? Value
        {
            // Returns null for branch and array nodes, and for a leaf holding no string.
            get { return IsLeaf() ? _objValue as string : default; }
            set
            {
                if (!IsLeaf())
                {
                    throw new ArgumentException("Value is already a leaf collection");
                }

                _objValue = value;
            }
        }

        /// <summary>
        /// Access this node's child collection
        /// </summary>
        public DataLeafCollection Children
        {
            get
            {
                // connect if this is the first we wanted
                _objValue ??= new DataLeafCollection(this);

                return (_objValue as DataLeafCollection)!;
            }
        }

        /// <summary>
        /// Number of children owned by this node
        /// </summary>
        public int ChildCount
        {
            get { return (_objValue as DataLeafCollection)?.Count ?? 0; }
        }

        /// <summary>
        /// Access this node's child collection
        /// </summary>
        public DataLeafArray Items
        {
            get
            {
                // connect if this is the first we wanted
                _objValue ??= new DataLeafArray(this);

                return (_objValue as DataLeafArray)!;
            }
        }

        /// <summary>
        /// Number of item collections owned by this node
        /// </summary>
        public int ItemCount
        {
            get { return (_objValue as DataLeafArray)?.Count ?? 0; }
        }

        /// <summary>
        /// Access the child collection or most nested collection created from arrays
        /// </summary>
        public DataLeafCollection? CurrentContainer
        {
            // Returns null for an array that has no items yet. On an empty node it creates the
            // child collection as a side effect.
            get { return _objValue is DataLeafArray lstItems ? lstItems.LastItem() : Children; }
        }


        /// <summary>
        /// Is the contents empty
        /// </summary>
        /// <returns>true if empty</returns>
        public bool IsEmpty()
        {
            return _objValue == null;
        }

        /// <summary>
        /// Is this item a leaf (rather than a branch)
        /// </summary>
        /// <returns>true if leaf</returns>
        public bool IsLeaf()
        {
            // An empty node counts as a leaf, so Value can be set on it.
            return _objValue is not DataLeafCollection and not DataLeafArray;
        }

        /// <summary>
        /// Is this item a branch (rather than a leaf)
        /// </summary>
        /// <returns>true if branch</returns>
        public bool IsBranch()
        {
            return _objValue is DataLeafCollection;
        }

        /// <summary>
        /// Is this item containing an array of items (rather than a leaf)
        /// </summary>
        /// <returns>true if array</returns>
        public bool IsArray()
        {
            return _objValue is DataLeafArray;
        }

        /// <summary>
        /// Change the node to an array item node
        /// </summary>
        /// <returns>the new collection</returns>
        public DataLeafArray ChangeToArray()
        {
            // Existing children become the first array item; an empty child list is dropped, not
            // added.
            if (_objValue is not DataLeafArray listItems)
            {
                DataLeafCollection lstChildren = (_objValue as DataLeafCollection)!;

                _objValue = listItems = new DataLeafArray(this);

                if (lstChildren?.Count > 0)
                {
                    listItems._Add(lstChildren);
                }
            }

            return listItems;
        }

        /// <summary>
        /// Find how deep in the tree this leaf is
        /// </summary>
        /// <param name="bIncludeRoot">true to include the root of the tree</param>
        /// <returns>depth (1 is just below the root)</returns>
        public int GetDepth(bool bIncludeRoot)
        {
            int intCounter = 0;

            for (DataLeaf? dlCurrent = this; dlCurrent != null; dlCurrent = dlCurrent.Parent)
            {
                intCounter++;
            }

            // Leaving out the root subtracts one, so a direct child of the root reports 1 and the
            // root reports 0.
            if (!bIncludeRoot)
            {
                intCounter--;
            }

            return intCounter;
        }

        /// <summary>
        /// Find the full path to this leaf
        /// </summary>
        /// <returns>the full path</returns>
        public string GetPath()
        {
            // This includes the leaf's own name but leaves out the root name.
            return GetPath(true, false);
        }

        /// <summary>
        /// Find the full path to this leaf
        /// </summary>
        /// <param name="bIncludeRoot">true to include the root node in the path</param>
        /// <returns>the full path</returns>
        public string GetPath(bool bIncludeRoot)
        {
            // This leaves out the leaf's own name, so LeafPath is the path of the parent.
            return GetPath(false, bIncludeRoot);
        }

        /// <summary>
        /// Find the full path to this leaf
        /// </summary>
        /// <param name="bIncludeLeaf">true to include the name of the leaf in the path</param>
        /// <param name="bIncludeRoot">true to include the name of the root in the path</param>
        /// <returns>the full path</returns>
        public string GetPath(bool bIncludeLeaf, bool bIncludeRoot)
        {
            StringBuilder sbPath = new StringBuilder();
            Stack<string> stkNames = new Stack<string>();

            // Names are pushed leaf first, so the root ends up on top of the stack and is popped
            // first.
            for (DataLeaf? flCurrent = bIncludeLeaf ? this : Parent; flCurrent != null; flCurrent = flCurrent.Parent)
            {
                // include each name up to the root
                stkNames.Push(flCurrent.Name);
            }

            if (!bIncludeRoot && stkNames.Count > 0)
            {
                // remove the root name
                stkNames.Pop();
            }

            while (stkNames.Count > 0)
            {
                if (sbPath.Length > 0)
                {
                    // Paths are always joined with '/', whichever separator was used to look them
                    // up.
                    sbPath.Append('/');
                }

                sbPath.Append(stkNames.Pop());
            }

            return sbPath.ToString();
        }

        /// <summary>
        /// Find the node in the tree that matches the given path (based at this node)
        /// </summary>
        /// <param name="strPath">path to find</param>
        /// <returns>node or null if not found</returns>
        public DataLeaf? GotoPath(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return this;
            }

            DataLeaf? flCurrent = this;

            // find each tree leaf in turn, aborting if we can't find one
            foreach (string strLeafFind in strPath.Split(s_acPathSplit))
            {
                // Going through Children turns empty nodes along the route into branches, even
                // when the lookup fails.
                flCurrent = flCurrent.IsBranch() || flCurrent.IsEmpty() ? flCurrent.Children.Find(strLeafFind) : null;

                if (flCurrent == null)
                {
                    return null;
                }
            }

            return flCurrent;
        }

        /// <summary>
        /// Find or create the node in the tree that matches the given path (based at this node)
        /// </summary>
        /// <param name="strPath">path to find</param>
        /// <returns>found or created node</returns>
        public DataLeaf EnsurePath(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                return this;
            }

            DataLeaf flCurrent = this;

            // find or add each tree leaf in turn, skipping empty names
            foreach (string strLeafFind in strPath.Split(s_acPathSplit))
            {
                if (!string.IsNullOrEmpty(strLeafFind))
                {
                    // Add returns an existing child whose name matches ignoring case, so existing
                    // nodes are reused rather than duplicated.
                    flCurrent = flCurrent.Children.Add(strLeafFind);
                }
            }

            return flCurrent;
        }

        /// <summary>
        /// Iterate up a path
        /// </summary>
        /// <param name="funcFilter">filter function operating on each node in the path</param>
        /// <returns>iterator</returns>
        public IEnumerable<DataLeaf> IteratePath(Func<DataLeaf, bool> funcFilter)
        {
            // The walk runs from this node up to the root and includes both ends.
            for (DataLeaf? treeLeaf = this; treeLeaf != null; treeLeaf = treeLeaf.Parent)
            {
                if (funcFilter(treeLeaf))
                {
                    yield return treeLeaf;
                }
            }
        }

        /// <summary>
        /// Check the name would be valid for a leaf location
        /// </summary>
        /// <param name="strName">name to check</param>
        /// <returns>true if name is valid</returns>
        public static bool IsValidName(string strName)
        {
            if (strName.Length > 0)
            {
                Regex regCheck = new Regex("^[0-9a-z]+\\z", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                return regCheck.IsMatch(strName);
            }

            return false;
        }

        /// <summary>
        /// Rename us (called by collection)
        /// </summary>
        /// <param name="strName">new name</param>
        internal void _SetName(string strName)
        {
            _strName = strName;
        }

        /// <summary>
        /// This detaches the node and its direct child container from the tree; the children
        /// themselves are cleared beforehand by the collection.
        /// </summary>
        internal void _Unlink()
        {
            (_objValue as IItemCollection)?.Unlink();

            _collectionOwner = null;
        }
    }
}
