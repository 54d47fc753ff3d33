/*
 * Base of every node in the output tree. It tracks its parent, climbs to the root, builds display
 * paths, and routes selection through the root so one item per tree is selected. The parent link
 * is set by the owning child collection through _Parent, and the root calls
 * NotifyIsSelectedChanged after changing its selection so bindings re-read IsSelected.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using DataApp.Shared.Engine.Exchange.Model;
using DataStream.Engine.Job;
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface;
using WelmeLio.Core.Common;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public abstract class OutputTreeItem : NotificationObject, IDescriptorPairContainer
    {
        private OutputTreeDirectory _objParent;

        public abstract string Name { get; }
        public abstract IEnumerable<DescriptorPair> ResolveDescriptors();

        protected OutputTreeItem() { }

        public OutputTreeDirectory Parent => _objParent;
        public OutputTreeRoot Root
        {
            get
            {
                // A directory starts the climb from itself and a leaf from its parent; if the top
                // reached is not an OutputTreeRoot, as in a detached subtree, the result is null.
                var objWork = this as OutputTreeDirectory;
                if (objWork == null)
                    objWork = _objParent;

                while (objWork?._objParent != null)
                    objWork = objWork._objParent;

                return objWork as OutputTreeRoot;
            }
        }

        /// <summary>
        /// Walks root, container item, container collection and panel; a break anywhere yields
        /// null.
        /// </summary>
        public JobRules JobRules => Root?.Owner?.Owner?.Owner?.JobRules;

        public bool IsDirectory => this is OutputTreeDirectory;
        public bool IsProfile => this is OutputTreeItemFormat;
        
        public string FullPath => GetPath();
        public string FullName => GetFullName(true);

        public bool IsSelected
        {
            get => Root?.IsItemSelected(this) == true;
            set
            {
                var objRoot = Root;
                // Selecting replaces the root's single selection, deselecting clears it only if
                // this item holds it, and without a root both do nothing.
                if (value)
                    objRoot?.SetSelectedItem(this);
                else if (objRoot?.IsItemSelected(this) == true)
                    objRoot.SetSelectedItem(null);
            }
        }

        public string GetPath()
        {
            var sbPath = new StringBuilder();
            AddRootPath(sbPath);
            return sbPath.ToString();
        }

        /// <summary>
        /// For a file "x.csv" under format node "F", GetPath gives "F" and this gives "F\x.csv" on
        /// Windows; a directory with bDirAsFile false gains a trailing separator.
        /// </summary>
        public string GetFullName(bool bDirAsFile)
        {
            var sbName = new StringBuilder();
            AddRootPath(sbName);

            if (sbName.Length > 0)
                sbName.Append(Path.DirectorySeparatorChar);
            sbName.Append(Name);
            if (this is OutputTreeDirectory && bDirAsFile == false)
                sbName.Append(Path.DirectorySeparatorChar);

            return sbName.ToString();
        }

        internal OutputTreeDirectory _Parent { get => _objParent; set => _objParent = value; }

        internal void NotifyIsSelectedChanged()
        {
            RaisePropertyChanged(nameof(IsSelected));
        }

        private void AddRootPath(StringBuilder sbRet)
        {
            // The walk runs from child to ancestor, so a stack puts the outermost folder first;
            // the root is skipped.
            var asStack = new Stack<string>();
            for (var objWork = Parent; objWork != null; objWork = objWork.Parent)
            {
                if (objWork.IsRoot == false)
                {
                    asStack.Push(objWork.Name);
                }
            }

            while (asStack.Count > 0)
            {
                if (sbRet.Length > 0)
                    sbRet.Append(Path.DirectorySeparatorChar);
                sbRet.Append(asStack.Pop());
            }
        }
    }
}
