/*
 * Wraps one ILocation as a list entry and builds its lazily loaded file tree once the entry joins
 * a LocationItemCollection. Attaching to a parent creates a fresh StoreTreeRoot, subscribes to its
 * events and to the location's device monitor, and asks the owning panel model to fetch the top
 * level. Detaching unsubscribes from both and drops them. Expanding a tree folder asks the owner
 * to fetch that folder's children, a detected device change flags the owner for a refresh, and
 * tree edit events are mirrored in ItemEditing and NameEditing for binding.
 */
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using DataApp.Shared.Engine.DataLocation.Monitor.Interface;
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using System;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model
{
    public class LocationItem : ItemList<ILocation>
    {
        private StoreTreeRoot _treeRoot;
        private LocationItemCollection _parent;
        private IDeviceMonitor _deviceMonitor;
        private StoreTreeFile _itemEditing;
        private string _nameEditing;
        private bool _expanded;
        /// <summary>
        /// While true, FileTree reports null so bindings let go of the tree. The tree itself still
        /// exists and keeps receiving changes.
        /// </summary>
        private bool _suspendUpdates;

        public LocationItem(ILocation location)
            : base(location)
        {
        }

        public ILocation Location { get { return Model; } }

        public StoreTreeRoot FileTree
        {
            get
            {
                if (_suspendUpdates)
                    return null;
                else
                    return _treeRoot;
            }
        }

        /// <summary>
        /// True for every entry after the first in the parent list. Needs Parent to be set, because
        /// _parent is dereferenced without a check.
        /// </summary>
        public bool ShowSeperator
        {
            get { return _parent.IndexOf(this) > 0; }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                SetAndNotify(ref _expanded, value, "Expanded");
            }
        }

        /// <summary>
        /// False while no monitor is attached, which is the case whenever the item has no parent.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                if (_deviceMonitor == null)
                    return false;
                return _deviceMonitor.HasChanges;
            }
        }

        internal LocationItemCollection Parent
        {
            get { return _parent; }
            set
            {
                // Assigning the same parent again does nothing, so the tree is not rebuilt and no
                // second initial fetch starts.
                if (!Equals(_parent, value))
                {
                    // Handlers are removed before the references are dropped, so the old monitor
                    // and tree stop calling into this item.
                    if (_deviceMonitor != null)
                    {
                        _deviceMonitor.ChangeDetected -= _deviceMonitor_ChangeDetected;
                        _deviceMonitor = null;
                    }

                    if (_treeRoot != null)
                    {
                        _treeRoot.SelectedFileChanged -= _treeRoot_SelectedFileChanged;
                        _treeRoot.FileStoreChange -= _treeRoot_FileStoreChange;
                        _treeRoot.BeginEdit -= _treeRoot_BeginEdit;
                        _treeRoot.EndEdit -= _treeRoot_EndEdit;
                        _treeRoot = null;
                    }

                    _parent = value;

                    if (_parent != null)
                    {
                        // Each attach starts from a new, empty root. Children arrive through the
                        // owner's fetch, which starts with the empty path for the top level.
                        // Location.Monitor must be non-null, since it is subscribed to without a
                        // check.
                        _treeRoot = new StoreTreeRoot();
                        _treeRoot.FileStoreChange += _treeRoot_FileStoreChange;
                        _treeRoot.SelectedFileChanged += _treeRoot_SelectedFileChanged;
                        _treeRoot.BeginEdit += _treeRoot_BeginEdit;
                        _treeRoot.EndEdit += _treeRoot_EndEdit;

                        _deviceMonitor = this.Location.Monitor;
                        _deviceMonitor.ChangeDetected += _deviceMonitor_ChangeDetected;

                        //Fetch items
                        _parent.Owner.StartFetchItems(this, string.Empty);
                    }
                }
            }
        }

        public StoreTreeFile ItemEditing
        {
            get { return _itemEditing; }
            set
            {
                SetAndNotify(ref _itemEditing, value, "ItemEditing");
                // Setting an item also copies its current name into NameEditing, and clearing the
                // item sets NameEditing to null.
                NameEditing = _itemEditing?.Name;
            }
        }

        public string NameEditing
        {
            get { return _nameEditing; }
            set
            {
                SetAndNotify(ref _nameEditing, value, "NameEditing");
            }
        }

        /// <summary>
        /// Hides the tree from bindings until ResumeUpdates. Both methods re-raise FileTree so
        /// bound views pick up the change.
        /// </summary>
        public void SuspendUpdates()
        {
            _suspendUpdates = true;
            RaisePropertyChanged("FileTree");
        }

        public void ResumeUpdates()
        {
            _suspendUpdates = false;
            RaisePropertyChanged("FileTree");
        }

        /// <summary>
        /// Returns null when no monitor is attached; otherwise returns the monitor's list.
        /// </summary>
        public System.Collections.Generic.List<string> GetChangedFolders()
        {
            if (_deviceMonitor == null)
                return null;
            return _deviceMonitor.GetChangedFolders();
        }

        /// <summary>
        /// Needs an attached tree. StopEdit clears IsEditing on the edited node, which raises
        /// EndEdit, and the EndEdit handler below then clears ItemEditing.
        /// </summary>
        public void CancelEdit()
        {
            _treeRoot.StopEdit();
        }

        #region Event Handlers

        private void _treeRoot_SelectedFileChanged(StoreTreeRoot sender, FileChangeEventArgs args)
        {
        }

        private void _treeRoot_BeginEdit(StoreTreeRoot sender, FileChangeEventArgs args)
        {
            ItemEditing = args.Item;
        }

        /// <summary>
        /// Resets ItemEditing, and with it NameEditing, only when an edit is actually recorded.
        /// </summary>
        private void _treeRoot_EndEdit(StoreTreeRoot sender, FileChangeEventArgs args)
        {
            if (_itemEditing != null)
            {
                ItemEditing = null;
            }
        }

        /// <summary>
        /// Only Expanding is handled. Its node is a folder whose placeholder was just removed, and
        /// the node's FullName, relative to the root, is the path the owner fetches.
        /// </summary>
        private void _treeRoot_FileStoreChange(object sender, FileStoreChangeEventArgs fcaInfo)
        {
            if (fcaInfo.Change == FileStoreChangeEventArgs.Action.Expanding)
            {
                _parent.Owner.StartFetchItems(this, fcaInfo.File.FullName);
            }
        }

        /// <summary>
        /// The change is not applied here; the owner is only flagged so it can refresh the
        /// location.
        /// </summary>
        private void _deviceMonitor_ChangeDetected(object sender, EventArgs e)
        {
            _parent.Owner.FlagLocationRefresh();
        }

        #endregion 
    }
}
