/*
 * A node in the file tree that holds a copy of one file's name, size, times and attributes, plus a
 * link to its parent folder. StoreTreeFileCollection sets that link as nodes are added and
 * removed. Tree-wide state goes through the StoreTreeRoot at the top: selection and editing are
 * stored on the root rather than on the node, and change events are forwarded to it. Paths are
 * rebuilt on each call by walking parents up to the root, whose own name never appears in them.
 */
using DataApp.Shared.Engine.DataLocation.Container.Model;
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using WelmeLio.Core.Common;
using System;
using System.IO;
using System.Text;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model
{
    public class StoreTreeFile : NotificationObject, IComparable
    {
        private StoreTreeDirectory _objParent;
        /// <summary>
        /// One shared placeholder with an empty name and default values. StoreTreeDirectory adds it
        /// as the only child of folders that have not been fetched yet.
        /// </summary>
        public static StoreTreeFile Empty = new StoreTreeFile();
        private readonly long _lnSize;
        private readonly FileAttributes _faAttributes;

        /// <summary>
        /// Name and extension default to empty, so the placeholder and the root report empty
        /// strings rather than null. Dates default to DateTime.MinValue.
        /// </summary>
        private readonly string _strName = string.Empty;
        private readonly string _strExtension = string.Empty;

        private readonly DateTime _dtCreationTime = DateTime.MinValue;
        private readonly DateTime _dtLastAccessTime = DateTime.MinValue;
        private readonly DateTime _dtLastWriteTime = DateTime.MinValue;

        protected StoreTreeFile()
            : base()
        {
        }

        /// <summary>
        /// Name-only constructor used for folders created by path; size, times and attributes keep
        /// their defaults. For "report.txt" the extension would be ".txt".
        /// </summary>
        protected StoreTreeFile(string fileName)
            : base()
        {
            _strName = fileName;
            _strExtension = Path.GetExtension(_strName);
        }

        protected internal StoreTreeFile(FileRecord fileCopy)
            : base()
        {
            _strName = fileCopy.Name;
            _strExtension = Path.GetExtension(_strName);

            _lnSize = fileCopy.Size;

            _dtCreationTime = fileCopy.CreationTime;
            _dtLastAccessTime = fileCopy.LastAccessTime;
            _dtLastWriteTime = fileCopy.LastWriteTime;

            _faAttributes = fileCopy.Attributes;
        }

        public StoreTreeDirectory Parent
        {
            get { return _objParent; }
        }

        /// <summary>
        /// Starts at this node if it is a folder, otherwise at its parent, then climbs to the
        /// topmost ancestor. Returns null when that ancestor is not a StoreTreeRoot, for example
        /// for a file not yet added to any folder.
        /// </summary>
        public StoreTreeRoot Root
        {
            get
            {
                StoreTreeDirectory curNode = this as StoreTreeDirectory;
                if (curNode == null)
                    curNode = _objParent;

                while ((curNode?._objParent) != null)
                {
                    curNode = curNode._objParent;
                }

                return curNode as StoreTreeRoot;
            }

        }

        public string Name { get { return _strName; } }
        public string Extension { get { return _strExtension; } }
        public long Size { get { return _lnSize; } }

        public DateTime CreationTime { get { return _dtCreationTime; } }
        public DateTime LastAccessTime { get { return _dtLastAccessTime; } }
        public DateTime LastWriteTime { get { return _dtLastWriteTime; } }

        public virtual FileAttributes Attributes { get { return _faAttributes; } }

        public bool IsDirectory { get { return this is StoreTreeDirectory; } }

        public string FullPath { get { return GetPath(); } }

        /// <summary>
        /// Path including the node's own name, with no trailing separator for folders: a.txt inside
        /// docs under the root gives "docs\a.txt".
        /// </summary>
        public string FullName { get { return GetFullName(true); } }

        /// <summary>
        /// Selection is held on the root, so a node outside a tree always reads false.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                var rootCheck = Root;
                return rootCheck != null && rootCheck.IsItemSelected(this);
            }
            // Setting true selects this node. Setting false clears the selection only if this node
            // holds it, so deselecting some other node leaves the current selection alone.
            set
            {
                var rootCheck = Root;
                if (rootCheck != null && (value || rootCheck.IsItemSelected(this)))
                    rootCheck.SetSelectedItem(value ? this : null);
            }
        }

        public bool IsEditing
        {
            get
            {
                var rootCheck = Root;
                return rootCheck != null && rootCheck.IsItemEditing(this);
            }
            // Unlike IsSelected, setting false clears the current edit even when another node is
            // the one being edited.
            set
            {
                var rootCheck = Root;
                if (rootCheck != null)
                    rootCheck.SetEditingItem(value ? this : null);
            }
        }

        public int CompareTo(object obj)
        {
            return Compare(this, (StoreTreeFile)obj);
        }

        /// <summary>
        /// Compares by name alone, ignoring case under the current culture; TreeFileComparer also
        /// puts folders first. CompareTo throws InvalidCastException for an argument that is not a
        /// StoreTreeFile, and NullReferenceException for null.
        /// </summary>
        public static int Compare(StoreTreeFile fileOne, StoreTreeFile fileTwo)
        {
            return string.Compare(fileOne._strName, fileTwo._strName, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Path the node would have after a rename: for docs\a.txt, newName "b.txt" gives
        /// "docs\b.txt".
        /// </summary>
        public string MakeRenamePath(string newName)
        {
            StringBuilder sbPath = new StringBuilder();

            AddRootPath(sbPath);
            if (sbPath.Length > 0)
            {
                sbPath.Append(Path.DirectorySeparatorChar);
            }
            sbPath.Append(newName);
            return sbPath.ToString();
        }

        /// <summary>
        /// Path of the containing folders only; it is empty for a direct child of the root.
        /// </summary>
        public string GetPath()
        {
            StringBuilder sbPath = new StringBuilder();

            AddRootPath(sbPath);

            return sbPath.ToString();
        }

        public string GetFullName(bool bDirAsFile)
        {
            StringBuilder sbPath = new StringBuilder();

            AddRootPath(sbPath);
            if (sbPath.Length > 0)
            {
                sbPath.Append(Path.DirectorySeparatorChar);
            }
            sbPath.Append(Name);

            // With bDirAsFile false, a folder gets a trailing separator, giving "docs\sub\"
            // instead of "docs\sub".
            if (this is StoreTreeDirectory && !bDirAsFile)
                sbPath.Append(Path.DirectorySeparatorChar);

            return sbPath.ToString();
        }

        /// <summary>
        /// StoreTreeFileCollection sets this when a child is added and nulls it when the child is
        /// removed or the list is cleared.
        /// </summary>
        internal StoreTreeDirectory _Parent
        {
            get { return _objParent; }
            set
            {
                _objParent = value;
            }
        }

        /// <summary>
        /// Changes on a node that is not under a StoreTreeRoot are dropped without notice.
        /// </summary>
        protected void FireFileChangeEvent(FileStoreChangeEventArgs.Action actChange,
                                            StoreTreeFile fileChanged)
        {
            var rootCheck = Root;
            if (rootCheck != null)
                rootCheck.OnFileStoreChange(actChange, fileChanged);
        }

        internal void NotifyIsSelectedChanged()
        {
            RaisePropertyChanged("IsSelected");
        }

        internal void NotifyIsEditingChanged()
        {
            RaisePropertyChanged("IsEditing");
        }

        #region Helper Method

        /// <summary>
        /// Collects ancestor names bottom-up on a stack, skipping the root, then pops them top-down
        /// joined by the primary separator. For a.txt in sub in docs it pushes sub and docs, then
        /// writes "docs\sub". Text already in sbRet is kept, and a separator is added before the
        /// first name.
        /// </summary>
        private void AddRootPath(StringBuilder sbRet)
        {
            System.Collections.Generic.Stack<string> strOrder = new System.Collections.Generic.Stack<string>();

            for (StoreTreeDirectory tree = Parent; tree != null; tree = tree.Parent)
            {
                if (!tree.IsRoot)
                {
                    strOrder.Push(tree.Name);
                }
            }

            while (strOrder.Count > 0)
            {
                if (sbRet.Length > 0)
                {
                    sbRet.Append(Path.DirectorySeparatorChar);
                }

                sbRet.Append(strOrder.Pop());
            }
        }
        #endregion
    }
}
