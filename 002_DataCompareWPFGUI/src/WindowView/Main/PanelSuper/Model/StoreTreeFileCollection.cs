/*
 * The child list of one folder node. It keeps separate counts of files and folders, links each
 * child to the owning folder, and reports additions and removals to the tree's root as
 * FileStoreChange events. Removing or clearing a folder first clears that folder's own children,
 * recursively. TreeFileComparer is set as the collection's sort comparer.
 */
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper;
using WelmeLio.Core.MVVM.ViewModel;
using System.Linq;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model
{
    public class StoreTreeFileCollection : BoundCollection<StoreTreeFile>
    {
        private readonly StoreTreeDirectory _dirOwner;
        private int _nFileCount;
        private int _nDirCount;

        internal StoreTreeFileCollection(StoreTreeDirectory dirOwner)
        {
            _dirOwner = dirOwner;
            SortComparer = new TreeFileComparer();
        }

        public int FileCount { get { return _nFileCount; } }
        public int DirectoryCount { get { return _nDirCount; } }

        /// <summary>
        /// The name match is ordinal and ignores case, while sorting uses current-culture rules.
        /// </summary>
        public StoreTreeFile Find(string name)
        {
            return Find(item => string.Equals(item.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Affects only direct child folders. Expanding each one may start a fetch for folders that
        /// still hold their placeholder.
        /// </summary>
        public void ExpandAll()
        {
            foreach (var treeDirectory in this.OfType<StoreTreeDirectory>())
            {
                treeDirectory.IsExpanded = true;
            }
        }

        public void CollapseAll()
        {
            foreach (var treeDirectory in this.OfType<StoreTreeDirectory>())
            {
                treeDirectory.IsExpanded = false;
            }
        }

        /// <summary>
        /// The placeholder counts as a file, so a folder waiting for its fetch reports FileCount 1
        /// until the placeholder is removed.
        /// </summary>
        protected override void OnItemAdded(StoreTreeFile tModelView)
        {
            if (tModelView.IsDirectory)
            {
                _nDirCount++;
            }
            else
            {
                _nFileCount++;
            }
            // The parent link is set before Added is raised, so handlers can already resolve the
            // node's path.
            tModelView._Parent = _dirOwner;

            FireFileChangeEvent(FileStoreChangeEventArgs.Action.Added, tModelView);

            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(StoreTreeFile tModelView)
        {
            StoreTreeDirectory dirTest = tModelView as StoreTreeDirectory;

            // Deleting is raised while the node and its children are still in place. Deleted comes
            // after the subtree is cleared but before the parent link is cut, so FullName still
            // resolves in both handlers.
            FireFileChangeEvent(FileStoreChangeEventArgs.Action.Deleting, tModelView);

            if (dirTest != null)
            {
                // Recursive: clearing the child folder's own collection detaches its whole
                // subtree.
                dirTest.Files.Clear();
                _nDirCount--;
            }
            else
            {
                _nFileCount--;
            }

            FireFileChangeEvent(FileStoreChangeEventArgs.Action.Deleted, tModelView);

            tModelView._Parent = null;
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            // Unlinks every child and clears folder subtrees before the base clear, then resets
            // both counts to zero. This method itself raises no Deleting or Deleted events.
            for (int iIndex = 0; iIndex < Count; iIndex++)
            {
                StoreTreeFile tModelView = this[iIndex];
                var dirTest = tModelView as StoreTreeDirectory;

                if (dirTest != null)
                {
                    dirTest.Files.Clear();
                }
                tModelView._Parent = null;
            }

            _nDirCount = 0;
            _nFileCount = 0;
            base.OnListClearing();
        }

        /// <summary>
        /// Null when the owner is missing or is not under a StoreTreeRoot; events are then dropped.
        /// </summary>
        private StoreTreeRoot Root
        {
            get
            {
                StoreTreeRoot rootTest = null;

                if (_dirOwner != null)
                {
                    rootTest = _dirOwner.Root;
                }
                return rootTest;
            }
        }

        private void FireFileChangeEvent(FileStoreChangeEventArgs.Action actChange,
                                            StoreTreeFile fileChanged)
        {
            var rootCheck = Root;
            if (rootCheck != null)
                rootCheck.OnFileStoreChange(actChange, fileChanged);
        }
    }
}
