/*
 * Holds the children of one output directory and keeps tree links and tallies consistent. Every
 * add sets the item's parent to the owning directory and bumps the file or directory count, and
 * every removal or clear undoes both. Removing or clearing a subdirectory first clears that
 * subdirectory's own children, so the unlinking cascades through the whole subtree.
 */
using System;
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target.Mapper;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public class OutputTreeChildCollection : BoundCollection<OutputTreeItem>
    {
        private readonly OutputTreeDirectory _dirOwner;

        private int _nFileCount;
        private int _nDirCount;

        internal OutputTreeChildCollection(OutputTreeDirectory dirOwner)
        {
            _dirOwner = dirOwner;
            // Directories, which include format nodes, are ordered ahead of files by this
            // comparer.
            SortComparer = new TreeOutputComparer();
        }

        public int FileCount => _nFileCount;

        public int DirectoryCount => _nDirCount;

        public OutputTreeItem Find(string name)
        {
            // Matching is ordinal and ignores case, so "Data" finds "DATA", unlike the
            // culture-based comparer above.
            return Find(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        protected override void OnItemAdded(OutputTreeItem tModelView)
        {
            if (tModelView.IsDirectory)
                _nDirCount++;
            else
                _nFileCount++;

            tModelView._Parent = _dirOwner;

            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(OutputTreeItem tModelView)
        {
            if (tModelView is OutputTreeDirectory tDirectory)
            {
                // Clearing first cascades the unlink into nested levels before this directory
                // itself is detached.
                tDirectory.Children.Clear();
                _nDirCount--;
            }
            else
            {
                _nFileCount--;
            }

            tModelView._Parent = null;

            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            for (var i = 0; i < Count; i++)
            {
                var tItem = this[i];
                if (tItem is OutputTreeDirectory tDirectory)
                {
                    tDirectory.Children.Clear();
                }

                tItem._Parent = null;
            }

            // Counts are reset wholesale rather than decremented per item.
            _nDirCount = 0;
            _nFileCount = 0;

            base.OnListClearing();
        }

        private OutputTreeRoot Root
        {
            get
            {
                OutputTreeRoot tRoot = null;
                if (_dirOwner != null)
                    tRoot = _dirOwner.Root;

                return tRoot;
            }
        }
    }
}
