/*
 * Base type of the profile tree nodes. Each node has a parent link set by its owning child
 * collection and follows those links to find the tree's root. The root holds the single selected
 * node, so reading and writing IsSelected both go through it. JobRules is reached through the
 * root's owner.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job;
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface;
using WelmeLio.Core.Common;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    /// <summary>
    /// A node of a source container's tree: a profile, a folder or a source file.
    /// </summary>
    public abstract class ProfileTreeItem : NotificationObject, ISourceDescriptorContainer
    {
        private ProfileTreeDirectory _objParent;

        public abstract string Name { get; }

        public abstract IEnumerable<ISourceDescriptor> ResolveSources();

        protected ProfileTreeItem() { }

        public ProfileTreeDirectory Parent => _objParent;

        public ProfileTreeRoot Root
        {
            get
            {
                // A folder starts from itself, so a root returns itself; a leaf starts from its
                // parent.
                var objWork = this as ProfileTreeDirectory;
                if (objWork == null)
                    objWork = _objParent;
                while (objWork?._objParent != null)
                    objWork = objWork._objParent;
                // Null for a detached node, or when the top of the tree is not a ProfileTreeRoot.
                return objWork as ProfileTreeRoot;
            }
        }

        public JobRules JobRules => Root?.Owner?.JobRules;

        public bool IsDirectory => this is ProfileTreeDirectory;

        public bool IsSelected
        {
            get => Root?.IsItemSelected(this) == true;
            set
            {
                var objRoot = Root;
                // Setting false clears the selection only if this node holds it, so deselecting
                // one node never clears another node's selection.
                if (value)
                    objRoot?.SetSelectedItem(this);
                else if (objRoot?.IsItemSelected(this) == true)
                    objRoot.SetSelectedItem(null);
            }
        }

        internal ProfileTreeDirectory _Parent { get => _objParent; set => _objParent = value; }

        internal void NotifyIsSelectedChanged()
        {
            RaisePropertyChanged(nameof(IsSelected));
        }
    }
}
