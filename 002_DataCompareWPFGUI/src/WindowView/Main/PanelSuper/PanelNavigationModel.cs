/*
 * Backs the navigation side panel. It keeps a list of opened folder locations that is saved to
 * disk, mirrors that list into a collection of LocationItem wrappers for binding, and exposes
 * commands that act on whole locations or on tree files inside them. Locations are read from a
 * JSON file in the constructor and written back in DisposeObject. Listing folders, listing a whole
 * tree while searching, renaming and deleting all run on a shared background processor. Each
 * returned tracker is kept in a set, and its completion is marshalled onto the UI dispatcher,
 * where it is applied only if the tracker is still in that set. Changing the search text rebuilds
 * the wildcard, drops the cached file filter and restarts fetches for every location. A one-shot
 * 50 ms timer, armed by FlagLocationRefresh, asks each location for changed folders and refetches
 * them.
 */
using DataApp.Shared.Engine.DataLocation.Location;
using DataApp.Shared.Engine.DataLocation.Location.Implimentation;
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using WelmeLio.Core.IO.FileSystem.DeviceFilter;
using DataCompare.Engine.Actions.Constant;
using DataCompare.WPFGUI.Contract;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.EntityRelationship;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModelList.Interface;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model;
using DataApp.Shared.Engine.DataLocation.Actions;
using DataApp.Shared.Engine.DataLocation.Container.Model;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using DataApp.Shared.Engine.Constant;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.Architecture.Interface;
using DataCompare.Engine;
using DataApp.Shared.Engine.FormatList.Helper;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper
{
    public class PanelNavigationModel : DataCompare.WPFGUI.WindowView.Main.PanelSuper.Shared.BasePanelSuperModel
    {
        /// <summary>
        /// Resolved from the application service locator in the constructor and released in
        /// DisposeObject.
        /// </summary>
        private IDataCompareWindowManagerService _dataEditWindowManager;

        /// <summary>
        /// Raw search text. When it is null or empty, a refresh lists one folder level per
        /// location; otherwise it fetches each location's whole tree.
        /// </summary>
        private string _searchText;
        /// <summary>
        /// Derived from _searchText by Search.MakeOpenWildcard and put in front of every extension
        /// pattern in CheckFileFilter.
        /// </summary>
        private string _wildCard;
        /// <summary>
        /// Built lazily by CheckFileFilter and reset to null when the search text changes, so the
        /// next fetch rebuilds it with the new wildcard.
        /// </summary>
        private FilterAcceptReject _fileFilter;
        /// <summary>
        /// Model list of locations. It is saved to and loaded from disk, and it is the source side
        /// of the sync adaptor.
        /// </summary>
        private readonly LocationCollection _locations;
        /// <summary>
        /// View side of the locations. Each ILocation gets a LocationItem made by the factory
        /// lambda passed in the constructor.
        /// </summary>
        private readonly DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.LocationItemCollection _locationsView;
        /// <summary>
        /// Keeps _locationsView in step with _locations. It is disposed and set to null in
        /// DisposeObject.
        /// </summary>
        private ObservableToBoundAdaptor<ILocation, DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.LocationItem> _locationsViewSyncAdaptor;
        /// <summary>
        /// Background operations in flight, of every kind. A completion handler applies its result
        /// only if its tracker is still here, and CancelAllBackground empties it.
        /// </summary>
        private readonly HashSet<ITracker> _setTrackers = new HashSet<ITracker>();

        /// <summary>
        /// Each command is created lazily the first time its property is read, then reused.
        /// </summary>
        private RelayCommand _cmdCloseNavigation;
        private RelayCommand _cmdClearSearch;
        private RelayCommand _cmdShowPage;
        private RelayCommand _cmdCompareOpen;
        private RelayCommand _cmdDocumentSendLeft;
        private RelayCommand _cmdDocumentSendRight;
        private RelayCommand _cmdLocationClose;
        private RelayCommand _cmdLocationRefresh;
        private RelayCommand _cmdLocationReveal;
        private RelayCommand _cmdLocationCopyPath;
        private RelayCommand _cmdLocationCopyPathRelative;
        private RelayCommand _cmdLocationRename;
        private RelayCommand _cmdLocationRenameSave;
        private RelayCommand _cmdLocationRenameCancel;
        private RelayCommand _cmdLocationDelete;

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread, so the tick handler can touch
        /// the bound collections directly.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        /// <summary>
        /// The order matters here: the wildcard is set before any filter can be built, and both
        /// collections must exist before the adaptor links them. The timer starts disabled and runs
        /// only after FlagLocationRefresh.
        /// </summary>
        public PanelNavigationModel(IViewModel modelZone) : base(modelZone)
        {
            //Services
            _dataEditWindowManager = ApplicationInstance.Current.Services.Locate<IDataCompareWindowManagerService>();

            // _searchText is still null at this point, so this is the wildcard for "no search".
            _wildCard = Search.MakeOpenWildcard(_searchText);

            this._locations = Location_FromFile();
            this._locationsView = new Model.LocationItemCollection(this,
                (loc) => { return new Model.LocationItem(loc); });
            // From here on, changes to _locations show up in _locationsView. Location_Open depends
            // on this: it takes an index from _locationsView to index _locations, and after adding
            // it looks for the new location among the view items.
            this._locationsViewSyncAdaptor = new ObservableToBoundAdaptor<ILocation, Model.LocationItem>(this._locations, this._locationsView, true);

            //Wire up updates
            _locationsView.CollectionChanged += _locationsView_CollectionChanged;

            // In the designer no tick handler is attached, so enabling the timer does nothing
            // there.
            if (!EnvironmentHelper.InDesignMode())
            {
                _timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(50);
                _timerUpdate.IsEnabled = false;
            }
        }
        /// <summary>
        /// Background work is cancelled first so no completion arrives while the collections are
        /// torn down. The locations are saved before they are cleared, because clearing first would
        /// write an empty list to the file.
        /// </summary>
        protected override void DisposeObject()
        {
            CancelAllBackground();

            this._locationsView.CollectionChanged -= _locationsView_CollectionChanged;

            //Save contents
            this.Location_ToFile(this._locations);
            this._locations.Clear();
            // The null check lets a second dispose call pass without failing here.
            if (this._locationsViewSyncAdaptor != null)
            {
                this._locationsViewSyncAdaptor.Dispose();
                this._locationsViewSyncAdaptor = null;
            }

            // Matches the constructor's design-mode check, so the handler is only removed where it
            // was added.
            if (!EnvironmentHelper.InDesignMode())
            {
                _timerUpdate.Tick -= _timerUpdate_Tick;
                _timerUpdate.IsEnabled = false;
            }

            _dataEditWindowManager = null;

            base.DisposeObject();
        }

        #region Public Properties

        /// <summary>
        /// Setting an equal value does nothing, because the follow-up only runs when SetAndNotify
        /// reports a change. A real change cancels all background work and refetches every location
        /// with the new filter.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (SetAndNotify(ref _searchText, value))
                {
                    // Update wildcard
                    _wildCard = Search.MakeOpenWildcard(_searchText);
                    _fileFilter = null;
                    RefreshLocationList();
                }
            }
        }
        public Model.LocationItemCollection Locations
        {
            get { return _locationsView; }
        }
        /// <summary>
        /// Returns true only when a new location was added. It returns false when the directory
        /// does not exist, when the location is already open (RootPath is matched
        /// case-insensitively, so "C:\Data" finds an open "c:\data"), or when an exception occurs;
        /// an exception is logged and sent as an error message. When the directory exists, the
        /// matching item is expanded and every other item is collapsed.
        /// </summary>
        public bool Location_Open(string rootPath)
        {
            bool result = false;
            try
            {
                if (Directory.Exists(rootPath))
                {
                    // The index comes from _locationsView and is used on _locations below, so the
                    // two lists must stay in the same order.
                    int index = this.Location_Find<ILocation>(rootPath);
                    ILocation location = null;
                    if (index == -1)
                    {
                        //did not find so open
                        location = new FileSystemLocation(rootPath);
                        index = this._locations.Add(location);
                        result = true;
                    }
                    else
                    {
                        location = this._locations[index];
                    }
                    foreach (Model.LocationItem item in _locationsView)
                    {
                        // Matched by reference to the ILocation instance, so only the item
                        // wrapping this exact location is expanded.
                        item.Expanded = (ReferenceEquals(item.Location, location) ? true : false);
                    }
                }
            }
            catch (Exception ex)
            {
                MsgShowMessage msgOpen = new MsgShowMessage();
                msgOpen.IconType = MessageIconType.Error;
                msgOpen.Name = "Open Error";
                msgOpen.Message = "The following error occurred opening the Location: '" + ex.Message + "'.";
                AppLog.Output.WriteError("Open Location Error", ex);
                ApplicationInstance.Current.Mediator.SendOne(this, msgOpen);
            }
            return result;
        }

        /// <summary>
        /// The tick handler disables the timer, so several calls before the next tick lead to a
        /// single refresh pass.
        /// </summary>
        internal void FlagLocationRefresh()
        {
            this._timerUpdate.IsEnabled = true;
        }

        /// <summary>
        /// Sends CancelEdit to every location item, ending any rename in progress.
        /// </summary>
        internal void CancelEdit()
        {
            //Cancel edit mode on any items that were being renamed
            foreach (var location in this.Locations)
            {
                location.CancelEdit();
            }
        } 

        #endregion

        #region Public Commands

        public ICommand CommandCloseNavigation
        {
            get { return _cmdCloseNavigation ?? (_cmdCloseNavigation = new RelayCommand(ActionCloseNavigation, CanCloseNavigation)); }
        }
        public ICommand CommandClearSearch
        {
            get { return _cmdClearSearch ?? (_cmdClearSearch = new RelayCommand(ActionClearSearch, CanClearSearch)); }
        }

        public ICommand CommandCompareOpen
        {
            get { return _cmdCompareOpen ?? (_cmdCompareOpen = new RelayCommand(ActionCompareOpen, CanCompareOpen)); }
        }
        /// <summary>
        /// CanCompareOpen admits only StoreTreeFile parameters. The path passed on is the location
        /// root combined with the file's name relative to that root.
        /// </summary>
        private void ActionCompareOpen(object objParams)
        {
            Model.StoreTreeFile dataFile = objParams as Model.StoreTreeFile;
            string filePath = TreeFile_ToPath(dataFile, true);
            this.PageContainer.Compare_Open(filePath);
        }
        private bool CanCompareOpen(object objParams)
        {
            if (objParams is Model.StoreTreeFile)
            {
                return true;
            }
            return false;
        }

        public ICommand CommandDocumentSendLeft
        {
            get { return _cmdDocumentSendLeft ?? (_cmdDocumentSendLeft = new RelayCommand(ActionDocumentSendLeft, CanDocumentSendLeft)); }
        }
        /// <summary>
        /// Does nothing when there is no current comparison. Otherwise it opens the file's full
        /// path in the left document slot.
        /// </summary>
        private void ActionDocumentSendLeft(object objParams)
        {
            if (this.PageContainer?.CompareCurrent == null) return;
            Model.StoreTreeFile dataFile = objParams as Model.StoreTreeFile;
            string filePath = TreeFile_ToPath(dataFile, true);
            this.PageContainer.CompareCurrent.Document_Open(CommandSide.Left, filePath);
        }
        /// <summary>
        /// Enabled only when a comparison is current and the parameter is a tree file, the same two
        /// checks the action makes.
        /// </summary>
        private bool CanDocumentSendLeft(object objParams)
        {
            if (this.PageContainer?.CompareCurrent == null) return false;
            if (objParams is Model.StoreTreeFile)
            {
                return true;
            }
            return false;
        }

        public ICommand CommandDocumentSendRight
        {
            get { return _cmdDocumentSendRight ?? (_cmdDocumentSendRight = new RelayCommand(ActionDocumentSendRight, CanDocumentSendRight)); }
        }
        /// <summary>
        /// Same as the left-hand action, but it targets the right document slot.
        /// </summary>
        private void ActionDocumentSendRight(object objParams)
        {
            if (this.PageContainer?.CompareCurrent == null) return;
            Model.StoreTreeFile dataFile = objParams as Model.StoreTreeFile;
            string filePath = TreeFile_ToPath(dataFile, true);
            this.PageContainer.CompareCurrent.Document_Open(CommandSide.Right, filePath);
        }
        private bool CanDocumentSendRight(object objParams)
        {
            if (this.PageContainer?.CompareCurrent == null) return false;
            if (objParams is Model.StoreTreeFile)
            {
                return true;
            }
            return false;
        }

        public ICommand CommandLocationClose
        {
            get { return _cmdLocationClose ?? (_cmdLocationClose = new RelayCommand(ActionLocationClose, CanLocationClose)); }
        }
        public ICommand CommandLocationRefresh
        {
            get { return _cmdLocationRefresh ?? (_cmdLocationRefresh = new RelayCommand(ActionLocationRefresh, CanLocationRefresh)); }
        }
        public ICommand CommandLocationReveal
        {
            get { return _cmdLocationReveal ?? (_cmdLocationReveal = new RelayCommand(ActionLocationReveal, CanLocationReveal)); }
        }
        public ICommand CommandLocationCopyPath
        {
            get { return _cmdLocationCopyPath ?? (_cmdLocationCopyPath = new RelayCommand(ActionLocationCopyPath, CanLocationCopyPath)); }
        }
        public ICommand CommandLocationCopyPathRelative
        {
            get { return _cmdLocationCopyPathRelative ?? (_cmdLocationCopyPathRelative = new RelayCommand(ActionLocationCopyPathRelative, CanLocationCopyPathRelative)); }
        }
        public ICommand CommandLocationRename
        {
            get { return _cmdLocationRename ?? (_cmdLocationRename = new RelayCommand(ActionLocationRename, CanLocationRename)); }
        }
        public ICommand CommandLocationRenameSave
        {
            get { return _cmdLocationRenameSave ?? (_cmdLocationRenameSave = new RelayCommand(ActionLocationRenameSave, CanLocationRenameSave)); }
        }
        public ICommand CommandLocationRenameCancel
        {
            get { return _cmdLocationRenameCancel ?? (_cmdLocationRenameCancel = new RelayCommand(ActionLocationRenameCancel, CanLocationRenameCancel)); }
        }
        public ICommand CommandLocationDelete
        {
            get { return _cmdLocationDelete ?? (_cmdLocationDelete = new RelayCommand(ActionLocationDelete, CanLocationDelete)); }
        }

        #endregion

        #region Public Command Action Methods

        /// <summary>
        /// Hides the panel by setting the container's super-panel type to None.
        /// </summary>
        private void ActionCloseNavigation(object obj)
        {
            this.PageContainer.SuperPanelType = SuperPanelType.None;
        }
        private bool CanCloseNavigation(object obj)
        {
            return true;
        }
        /// <summary>
        /// Goes through the property rather than the field, so the wildcard reset and full refresh
        /// still run.
        /// </summary>
        private void ActionClearSearch(object obj)
        {
            this.SearchText = null;
        }
        /// <summary>
        /// Disabled when there is already no search text, so clearing cannot cause a refresh that
        /// changes nothing.
        /// </summary>
        private bool CanClearSearch(object obj)
        {
            return !string.IsNullOrEmpty(_searchText);
        }
        /// <summary>
        /// Only the model list is changed; the view item follows through the sync adaptor.
        /// </summary>
        private void ActionLocationClose(object obj)
        {
            if (obj is Model.LocationItem)
            {
                Model.LocationItem li = (Model.LocationItem)obj;
                _locations.Remove(li.Location);
            }
        }
        private bool CanLocationClose(object obj)
        {
            return (obj is Model.LocationItem);
        }
        /// <summary>
        /// A LocationItem parameter refreshes from the location root, with rootPath left empty. A
        /// tree file parameter is first mapped to its owning location. A directory refreshes itself
        /// through FullName, and a file refreshes its containing folder through FullPath. Any other
        /// parameter, or a file outside every location, does nothing.
        /// </summary>
        private void ActionLocationRefresh(object obj)
        {
            Model.LocationItem locationItem = obj as Model.LocationItem;
            string rootPath = string.Empty;
            if (locationItem == null)
            {
                Model.StoreTreeFile dataFile = obj as Model.StoreTreeFile;
                if (dataFile != null)
                {
                    locationItem = TreeFile_ToLocation(dataFile);
                    if(dataFile.IsDirectory == true)
                    {
                        rootPath = dataFile.FullName;
                    }
                    else
                    {
                        rootPath = dataFile.FullPath;
                    }
                }
            }
            if (locationItem != null)
            {
                this.StartFetchItems(locationItem, rootPath);
            }
        }
        private bool CanLocationRefresh(object obj)
        {
            return ((obj is Model.LocationItem) || (obj is Model.StoreTreeFile));
        }
        /// <summary>
        /// Handles three parameter kinds: a string is opened as a folder, a tree directory opens
        /// its folder, and a tree file is shown through MsgShowFile. Each check is independent, so
        /// the kinds are tested in turn.
        /// </summary>
        private void ActionLocationReveal(object obj)
        {
            //Top level folder open
            string path = obj as string;
            if (!string.IsNullOrEmpty(path))
            {
                ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenFolder(path));
            }
            //File within
            Model.StoreTreeDirectory dataFolder = obj as Model.StoreTreeDirectory;
            if (dataFolder != null)
            {
                string folderPath = TreeFile_ToPath(dataFolder, true);
                ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenFolder(folderPath));
            }
            Model.StoreTreeFile dataFile = obj as Model.StoreTreeFile;
            if (dataFile != null)
            {
                string filePath = TreeFile_ToPath(dataFile, true);
                ApplicationInstance.Current.Mediator.SendOne(this, new MsgShowFile(filePath));
            }
        }
        /// <summary>
        /// For a string, the directory must exist. For a tree file, the path built without the file
        /// name (its containing folder) must be non-empty and exist, so a file whose location has
        /// been closed disables the command.
        /// </summary>
        private bool CanLocationReveal(object obj)
        {
            string path = obj as string;
            if (!string.IsNullOrEmpty(path))
            {
                return Directory.Exists(path);
            }
            Model.StoreTreeFile dataFile = obj as Model.StoreTreeFile;
            if(dataFile != null)
            {
                string folderPath = TreeFile_ToPath(dataFile, false);
                if (string.IsNullOrEmpty(folderPath)) return false;
                return Directory.Exists(folderPath);
            }
            return false;
        }
        /// <summary>
        /// A location copies its root path, and a tree file copies its absolute path (root combined
        /// with FullName). The Can check limits the parameter to these two kinds.
        /// </summary>
        private void ActionLocationCopyPath(object obj)
        {
            Model.LocationItem locationItem = obj as Model.LocationItem;
            string path = string.Empty;
            if (locationItem == null) {
                Model.StoreTreeFile dataFile = obj as Model.StoreTreeFile;
                if (dataFile != null)
                {
                    path = TreeFile_ToPath(dataFile, true);
                }
            } else
            {
                path = locationItem.Location.RootPath;
            }
            ClipboardHelper.SetText(path);
        }
        private bool CanLocationCopyPath(object obj)
        {
            return ((obj is Model.LocationItem) || (obj is Model.StoreTreeFile));
        }
        /// <summary>
        /// FullName is the path relative to the location root, the same value TreeFile_ToPath
        /// combines with RootPath to get the absolute path.
        /// </summary>
        private void ActionLocationCopyPathRelative(object obj)
        {
            Model.StoreTreeFile dataFile = obj as Model.StoreTreeFile;
            if (dataFile != null)
            {
                ClipboardHelper.SetText(dataFile.FullName);
            }
        }
        private bool CanLocationCopyPathRelative(object obj)
        {
            return ((obj is Model.StoreTreeFile));
        }
        /// <summary>
        /// Only sets the editing flag. The new name is later read from the owning LocationItem's
        /// NameEditing, not from the tree file.
        /// </summary>
        private void ActionLocationRename(object obj)
        {
            Model.StoreTreeFile treeFile = obj as Model.StoreTreeFile;
            if(treeFile != null)
            {
                treeFile.IsEditing = true;
            }
        }
        private bool CanLocationRename(object obj)
        {
            return (obj is Model.StoreTreeFile);
        }
        /// <summary>
        /// The move runs in the background from the current relative name to the path
        /// MakeRenamePath builds from the edited name. The directory flag tells the move whether to
        /// handle a folder or a file.
        /// </summary>
        private void ActionLocationRenameSave(object obj)
        {
            Model.StoreTreeFile treeFile = obj as Model.StoreTreeFile;
            if (treeFile != null)
            {
                Model.LocationItem locationItem = TreeFile_ToLocation(treeFile);
                if (locationItem != null)
                {
                    string newItemName = locationItem.NameEditing;
                    this.StartMoveItem(locationItem, treeFile.FullName, treeFile.MakeRenamePath(newItemName), treeFile.IsDirectory);
                }
            }
        }
        /// <summary>
        /// Enabled only when the file belongs to an open location and the edited name is non-empty
        /// and differs from the current name. string.Equals is case-sensitive here, so renaming
        /// "Data.csv" to "data.csv" is allowed.
        /// </summary>
        private bool CanLocationRenameSave(object obj)
        {
            Model.StoreTreeFile treeFile = obj as Model.StoreTreeFile;
            if (treeFile != null)
            {
                Model.LocationItem locationItem = TreeFile_ToLocation(treeFile);
                if (locationItem != null)
                {
                    string newItemName = locationItem.NameEditing;
                    if (string.IsNullOrEmpty(newItemName))
                    {
                        return false;
                    }

                    //Only proceed if the new name differs from the original
                    if (string.Equals(newItemName, treeFile.Name))
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rename state lives on the LocationItem, so the cancel goes to the owning item rather
        /// than to the tree file.
        /// </summary>
        private void ActionLocationRenameCancel(object obj)
        {
            Model.StoreTreeFile treeFile = obj as Model.StoreTreeFile;
            if (treeFile != null)
            {
                Model.LocationItem locationItem = TreeFile_ToLocation(treeFile);
                if (locationItem != null)
                {
                    locationItem.CancelEdit();
                }
            }
        }
        private bool CanLocationRenameCancel(object obj)
        {
            return true;
        }
        /// <summary>
        /// Asks for confirmation with a one-element list holding the item's relative path. Proceed
        /// is read as soon as SendOne returns, so the answer must already be set by then. A
        /// directory is passed as a folder path and a file as a file path, with the other argument
        /// null.
        /// </summary>
        private void ActionLocationDelete(object obj)
        {
            Model.StoreTreeFile treeFile = obj as Model.StoreTreeFile;
            if (treeFile != null)
            {
                Model.LocationItem locationItem = TreeFile_ToLocation(treeFile);
                if (locationItem != null)
                {
                    string[] filePaths = new string[] { treeFile.FullName };

                    MsgActionConfirmMultiple msgDelete = new MsgActionConfirmMultiple() { Name = "Confirm Delete", Message = "Are you sure you want to delete these items?", Items = filePaths };
                    ApplicationInstance.Current.Mediator.SendOne(this, msgDelete);
                    if (msgDelete.Proceed)
                    {
                        if (treeFile.IsDirectory)
                        {
                            this.StartDeleteItems(locationItem, null, filePaths);
                        } else
                        {
                            this.StartDeleteItems(locationItem, filePaths, null);
                        }
                    }
                }
            }
        }
        private bool CanLocationDelete(object obj)
        {
            return (obj is Model.StoreTreeFile);
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// The timer is disabled first, which makes each FlagLocationRefresh a single pass. A
        /// location that returns null has no changed folders, and each changed folder is fetched
        /// separately.
        /// </summary>
        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            this._timerUpdate.IsEnabled = false;
            foreach (Model.LocationItem locationItem in this._locationsView)
            {
                List<string> listFolders = locationItem.GetChangedFolders();
                if (listFolders != null)
                {
                    foreach (string rootPath in listFolders)
                    {
                        //Go search these folder paths
                        StartFetchItems(locationItem, rootPath);
                    }
                }
            }
        }
        private void _locationsView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        private void OpenDocuments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }


        #endregion

        #region Background Tasks

        /// <summary>
        /// Fetches the whole tree under rootPath; RefreshLocationList uses this when search text is
        /// set. The filter is made sure to exist first so the current wildcard applies, and the
        /// tracker is recorded so the completion is accepted.
        /// </summary>
        internal void StartFetchTree(Model.LocationItem locationItem, string rootPath)
        {
            if (locationItem == null) return;
            IDataCompareResourceService resourceService = ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>();
            CheckFileFilter();
            var paramsTree = new FetchTreeParams() { Location = locationItem.Location, RootPath = rootPath, Filter = _fileFilter };
            _setTrackers.Add(resourceService.SharedProcessor.Start<FetchTreeAction, FetchTreeParams, FetchTreeResult>(paramsTree, AsyncFetchTreeComplete));
        }
        /// <summary>
        /// Only queues the real handler on the UI dispatcher. The tree it updates is bound to the
        /// view, and BeginInvoke does not block the caller.
        /// </summary>
        private void AsyncFetchTreeComplete(ITracker<FetchTreeResult> tracker)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<FetchTreeResult>>(SyncFetchTreeComplete), tracker);
        }
        /// <summary>
        /// A tracker missing from the set belongs to a cancelled or replaced fetch, for example one
        /// started before the search text changed, so its result is dropped. The tree is then
        /// rebuilt with updates suspended: top-level files are cleared, and each non-directory
        /// record is placed under the directory node for its folder. Folders therefore appear only
        /// when they hold a matching file. Records "a/b/x.csv" and "a/y.csv" give folder a with one
        /// file and folder a/b with one file.
        /// </summary>
        private void SyncFetchTreeComplete(ITracker<FetchTreeResult> tracker)
        {
            if (!_setTrackers.Contains(tracker)) return;
            _setTrackers.Remove(tracker);
            try
            {
                // Get the result that was attached at the end of the async action
                FetchTreeResult result = tracker.Result;

                // Locate the associated location item
                var locationItem = _locationsView.FindEntry(result.Location);
                if (locationItem != null)
                {
                    Model.StoreTreeRoot fileTree = locationItem.FileTree;
                    locationItem.SuspendUpdates();
                    fileTree.Files.Clear();
                    foreach (FileRecord item in result.Items)
                    {
                        if (!item.IsDirectory())
                        {
                            // If the node EnsurePath returns for the record's folder is not a
                            // directory node, the file is skipped.
                            Model.StoreTreeDirectory parent = fileTree.EnsurePath(item.Directory, true) as Model.StoreTreeDirectory;
                            if (parent != null)
                            {
                                parent.Files.Add(DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper.TreeFileMapper.ToTreeFile(item));
                            }
                        }
                    }
                    locationItem.ResumeUpdates();
                }
            }
            catch (Exception ex)
            {
                // Tracker.Result and the tree updates are both inside the try, so a failed fetch
                // is logged and does not reach the dispatcher.
                AppLog.Output.WriteError("Fetch items error", ex);
            }
        }

        /// <summary>
        /// Fetches one folder; an empty rootPath means the location root. This is the fetch used
        /// when there is no search text, by refresh commands, and by the change timer.
        /// </summary>
        internal void StartFetchItems(Model.LocationItem locationItem, string rootPath)
        {
            if (locationItem == null) return;
            IDataCompareResourceService resourceService = ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>();
            CheckFileFilter();
            var paramsItems = new FetchItemsParams() { Location = locationItem.Location, RootPath = rootPath, Filter = _fileFilter };
            _setTrackers.Add(resourceService.SharedProcessor.Start<FetchItemsAction, FetchItemsParams, FetchItemsResult>(paramsItems, AsyncFetchItemsComplete));
        }
        private void AsyncFetchItemsComplete(ITracker<FetchItemsResult> tracker)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<FetchItemsResult>>(SyncFetchItemsComplete), tracker);
        }
        /// <summary>
        /// Same membership check as the tree fetch. The result is applied only if the folder node
        /// for result.RootPath is found in the location's tree and is a directory. Its children are
        /// then loaded from the mapped records.
        /// </summary>
        private void SyncFetchItemsComplete(ITracker<FetchItemsResult> tracker)
        {
            if (!_setTrackers.Contains(tracker)) return;
            _setTrackers.Remove(tracker);
            try
            {
                // Get the result that was attached at the end of the async action
                FetchItemsResult result = tracker.Result;

                // Locate the associated location item
                var locationItem = _locationsView.FindEntry(result.Location);
                if (locationItem != null)
                {
                    // Must exist since we did partial fetch
                    Model.StoreTreeDirectory dir = locationItem.FileTree.FromPath(result.RootPath) as Model.StoreTreeDirectory;
                    if(dir != null)
                    {
                        // Load the intermediate class into the local tree
                        dir.Files.Load(result.Items.Select(item => DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper.TreeFileMapper.ToTreeFile(item)));
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Fetch items error", ex);
            }
        }

        /// <summary>
        /// pathFrom and pathTo are relative to the location root, which travels with them in the
        /// parameters.
        /// </summary>
        internal void StartMoveItem(Model.LocationItem locationItem, string pathFrom, string pathTo, bool isDirectory)
        {
            if (locationItem == null) return;
            IDataCompareResourceService resourceService = ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>();
            var paramsMove = new MoveItemsParams() { Location = locationItem.Location, PathFrom = pathFrom, PathTo = pathTo, IsDirectory = isDirectory };
            _setTrackers.Add(resourceService.SharedProcessor.Start<MoveItemsAction, MoveItemsParams, MoveItemsResult>(paramsMove, AsyncMoveItemsComplete));
        }
        private void AsyncMoveItemsComplete(ITracker<MoveItemsResult> tracker)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<MoveItemsResult>>(SyncMoveItemsComplete), tracker);
        }
        /// <summary>
        /// The tracker leaves the set before its result is read. Errors raised while getting the
        /// result are logged.
        /// </summary>
        private void SyncMoveItemsComplete(ITracker<MoveItemsResult> tracker)
        {
            if (!_setTrackers.Contains(tracker)) return;
            _setTrackers.Remove(tracker);
            try
            {
                // Get the result that was attached at the end of the async action
                MoveItemsResult result = tracker.Result;
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Move items error", ex);
            }
        }

        /// <summary>
        /// Either path list may be null; the delete command passes a single directory as folder
        /// paths or a single file as file paths.
        /// </summary>
        internal void StartDeleteItems(Model.LocationItem locationItem, IEnumerable<string> filePaths, IEnumerable<string> folderPaths)
        {
            if (locationItem == null) return;
            IDataCompareResourceService resourceService = ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>();
            var paramsDelete = new DeleteItemsParams() { Location = locationItem.Location, FilePaths = filePaths, FolderPaths = folderPaths };
            _setTrackers.Add(resourceService.SharedProcessor.Start<DeleteItemsAction, DeleteItemsParams, DeleteItemsResult>(paramsDelete, AsyncDeleteItemsComplete));
        }
        private void AsyncDeleteItemsComplete(ITracker<DeleteItemsResult> tracker)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<DeleteItemsResult>>(SyncDeleteItemsComplete), tracker);
        }
        private void SyncDeleteItemsComplete(ITracker<DeleteItemsResult> tracker)
        {
            if (!_setTrackers.Contains(tracker)) return;
            _setTrackers.Remove(tracker);
            try
            {
                // Get the result that was attached at the end of the async action
                DeleteItemsResult result = tracker.Result;
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Delete items error", ex);
            }
        }

        /// <summary>
        /// Cancels every tracker of any kind, then empties the set. A completion that still arrives
        /// after cancelling then fails the membership check and is ignored.
        /// </summary>
        private void CancelAllBackground()
        {
            foreach (var t in _setTrackers)
            {
                t.Cancel();
            }
            _setTrackers.Clear();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// With no search text, each location lists its root level. With search text, each location
        /// is expanded and its whole tree is fetched. Because CancelAllBackground runs first,
        /// pending renames and deletes are cancelled along with fetches.
        /// </summary>
        private void RefreshLocationList()
        {
            // Cancel any in-flight searches before issuing new ones
            CancelAllBackground();

            foreach (DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.LocationItem li in _locationsView)
            {
                if (string.IsNullOrEmpty(_searchText))
                {
                    this.StartFetchItems(li, string.Empty);
                }
                else
                {
                    li.Expanded = true;
                    this.StartFetchTree(li, string.Empty);
                }
            }
        }
        /// <summary>
        /// Accepts either a tree file alone, giving a null container, or a two-element array of a
        /// WindowMainModel and a tree file. Any other shape returns null, including an array where
        /// either element has the wrong type.
        /// </summary>
        private Tuple<WindowMainModel, Model.StoreTreeFile> ExtractOpenDocumentParams(object objParams)
        {
            WindowMainModel pageContainer = null;
            // Single-parameter path: only the data file 
            Model.StoreTreeFile dataFile = objParams as Model.StoreTreeFile;
            if (dataFile != null)
                return new Tuple<WindowMainModel, Model.StoreTreeFile>(pageContainer, dataFile);
            // Two-parameter path: the page container and the data file
            object[] arrayParams = objParams as object[];
            if (arrayParams != null && arrayParams.Length == 2)
            {
                pageContainer = arrayParams[0] as WindowMainModel;
                dataFile = arrayParams[1] as Model.StoreTreeFile;
                if (pageContainer != null && dataFile != null)
                    return new Tuple<WindowMainModel, Model.StoreTreeFile>(pageContainer, dataFile);
            }
            return null;
        }
        /// <summary>
        /// Searches the view items whose Location is a T for a RootPath equal to fileName, ignoring
        /// case. It returns the view index, or -1 for no match or a null or empty name.
        /// </summary>
        private int Location_Find<T>(string fileName) where T : class, ILocation
        {
            if (string.IsNullOrEmpty(fileName)) return -1;
            for (int i = 0; i < this._locationsView.Count; i++)
            {
                T nxt = this._locationsView[i].Location as T;
                if ((nxt != null) && string.Equals(fileName, nxt.RootPath, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// The file path comes from the app environment. A missing file gives an empty collection.
        /// A file that fails to decode is logged, deleted and replaced by an empty collection.
        /// RemoveInvalid runs on every collection returned, whether loaded or new.
        /// </summary>
        private LocationCollection Location_FromFile()
        {
            // Create file path of location file
            string sPath = DataApp.Shared.Engine.Constant.FilePath.Location_GetPath(this.AppEnvironment);
            LocationCollection rcReturn = null;
            try
            {
                if (File.Exists(sPath))
                {
                    // File for temp IO and options
                    using (TextReader tr = new StreamReader(sPath, System.Text.Encoding.UTF8, true))
                    {
                        rcReturn = JSON.DecodeFrom<LocationCollection>(tr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Report error
                AppLog.Output.WriteError("Loading location", "Panel Navigation", ex);

                //Fail so wipe out file
                try { File.Delete(sPath); }
                catch { }
            }
            if (rcReturn == null)
            {
                // Not existing or error loading so no history
                rcReturn = new LocationCollection();
            }
            rcReturn.RemoveInvalid();
            return rcReturn;
        }
        /// <summary>
        /// Overwrites the file (append is false) in UTF-8. If writing fails, the file is deleted,
        /// so the next load starts empty instead of reading a partial file.
        /// </summary>
        private void Location_ToFile(LocationCollection rcSave)
        {
            if (rcSave == null) return;

            // Create file path of location file
            string sPath = DataApp.Shared.Engine.Constant.FilePath.Location_GetPath(this.AppEnvironment);
            try
            {
                // Output to file
                using (TextWriter tr = new StreamWriter(sPath, false, System.Text.Encoding.UTF8))
                {
                    JSON.EncodeTo<LocationCollection>(rcSave, tr);
                }
            }
            catch (Exception ex)
            {
                // Report error
                AppLog.Output.WriteError("Saving location", "Panel Navigation", ex);

                //Fail so wipe out file
                try { File.Delete(sPath); }
                catch { }
            }
        }

        /// <summary>
        /// A tree file's owning location is the item whose FileTree is the same instance as the
        /// file's Root. It returns null for a null file, a file with no root, or a tree that no
        /// current item owns, such as one whose location was closed.
        /// </summary>
        private Model.LocationItem TreeFile_ToLocation(Model.StoreTreeFile treeFile)
        {
            if (treeFile == null) return null;
            var treeRoot = treeFile?.Root;
            if (treeRoot == null) return null;
            return _locationsView.Where(view => ReferenceEquals(view.FileTree, treeRoot)).FirstOrDefault();
        }
        /// <summary>
        /// Returns an empty string when the file has no owning location. With includeFile, root
        /// "C:\Data" and FullName "sub\a.csv" give "C:\Data\sub\a.csv". Without it, FullPath is
        /// combined instead; CanLocationReveal uses that form to test the containing folder.
        /// </summary>
        private string TreeFile_ToPath(Model.StoreTreeFile treeFile, bool includeFile)
        {
            if (treeFile == null) return string.Empty;
            Model.LocationItem treeLocation = this.TreeFile_ToLocation(treeFile);
            if (treeLocation == null) return string.Empty;
            string path;
            if (includeFile)
            {
                path = Path.Combine(treeLocation.Location.RootPath, treeFile.FullName);
            }
            else
            {
                path = Path.Combine(treeLocation.Location.RootPath, treeFile.FullPath);
            }
            return path;
        }
        /// <summary>
        /// Built at most once per search text, since SearchText sets the filter back to null. For
        /// the wildcard W and the extension "csv" it accepts "W.csv", "W.csv.gz" and "W.csv.gzip",
        /// and the same three patterns for every extension in the data profiles.
        /// </summary>
        private void CheckFileFilter()
        {
            if (_fileFilter != null) return;
            var resourceService = ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>();
            this._fileFilter = new FilterAcceptReject();
            //Accept files with the defined extension
            foreach (string ext in DataProfileHelper.GetAllExtensions(resourceService.DataProfiles))
            {
                this._fileFilter.AcceptFilter.Add(_wildCard + "." + ext);
                this._fileFilter.AcceptFilter.Add(_wildCard + "." + ext + ".gz");   //zipped
                this._fileFilter.AcceptFilter.Add(_wildCard + "." + ext + ".gzip"); //zipped
            }
        }
        #endregion
    }
}
