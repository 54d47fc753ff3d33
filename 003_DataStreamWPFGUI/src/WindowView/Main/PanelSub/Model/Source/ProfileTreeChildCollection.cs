/*
 * Keeps a profile tree folder's child list and the children's parent links in step. Adding an item
 * sets its parent to the owning folder. Removing or clearing an item unlinks it, and a folder
 * being removed is emptied first, so whole subtrees get unlinked.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    /// <summary>
    /// The children of a profile tree folder; each added item gets the folder as its parent.
    /// </summary>
    public class ProfileTreeChildCollection : BoundCollection<ProfileTreeItem>
    {
        private readonly ProfileTreeDirectory _dirOwner;

        internal ProfileTreeChildCollection(ProfileTreeDirectory dirOwner)
        {
            _dirOwner = dirOwner;
        }

        public ProfileTreeItem Find(string name)
        {
            // An ordinal, case-insensitive name match, so "Data" also finds "DATA".
            return Find(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        protected override void OnItemAdded(ProfileTreeItem tModelView)
        {
            tModelView._Parent = _dirOwner;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(ProfileTreeItem tModelView)
        {
            if (tModelView is ProfileTreeDirectory tDirectory)
                tDirectory.Children.Clear();
            tModelView._Parent = null;
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            // Parents are unlinked here while the items are still in the list, before the base
            // clear empties it.
            for (var i = 0; i < Count; i++)
            {
                var tItem = this[i];
                if (tItem is ProfileTreeDirectory tDirectory)
                    tDirectory.Children.Clear();
                tItem._Parent = null;
            }
            base.OnListClearing();
        }
    }
}
