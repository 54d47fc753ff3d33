using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Document.Constant;
using DataCompare.WPFGUI.Messages;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.EntityRelationship.Helper;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using System;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Start
{
    /// <summary>
    /// Viewmodel for the start page
    /// </summary>
    public class PageStartModel : BaseComponentViewModel,
                                  IPageStart
    {
        /// <summary>
        /// Reference to the page container
        /// </summary>
        private IPageContainer _pageContainer = null;

        /// <summary>
        /// Pinned entries
        /// </summary>
        private MRUFileCollection _pinDocumentLocations = null;
        private MRUFileCollection _pinDocumentFiles = null;

        /// <summary>
        /// Command reference, delete a recent entry by selection
        /// </summary>
        private RelayCommand _relayCmdDeleteRecent = null;

        /// <summary>
        /// Command reference, delete a pinned entry by selection
        /// </summary>
        private RelayCommand _relayCmdDeletePinned = null;

        /// <summary>
        /// Command reference, pin a recent entry by selection
        /// </summary>
        private RelayCommand _relayCmdPin = null;

        /// <summary>
        /// Command reference, move pinned entry up in the list
        /// </summary>
        private RelayCommand _relayCmdMoveUp = null;

        /// <summary>
        /// Command reference, move pinned entry down in the list
        /// </summary>
        private RelayCommand _relayCmdMoveDown = null;

        #region Constructor

        /// <summary>
        /// Create the instance
        /// </summary>
        /// <param name="modelZone"></param>
        public PageStartModel(WelmeLio.Core.MVVM.EntityRelationship.Interface.IViewModel modelZone) : base(modelZone)
        {
            // The container is resolved once here, so this page must be created inside a parent
            // that provides IPageContainer; the recent-entry commands read PageContainer without a
            // null check.
            _pageContainer = WelmeLio.Core.MVVM.EntityRelationship.Helper.ModelHelper.FindParent<IPageContainer>(this);
        }

        /// <summary>
        /// Free up resource
        /// </summary>
        protected override void DisposeObject()
        {
            // Pinned lists are written back on dispose so reorders and removals survive a restart;
            // the save is skipped when the lists were never loaded.
            PinnedEntries_Save();
            _pageContainer = null;
            base.DisposeObject();
        }
        #endregion

        #region Properties

        #region Interface IPage
        /// <summary>
        /// Provide the title to use on a tab control
        /// </summary>        
        public string Title
        {
            get { return "Home"; }
        }

        /// <summary>
        /// Provide the expanded title to use on a tooltip
        /// </summary>        
        public string TitleExpanded
        {
            get { return "Garridor Data Compare Home Page"; }
        }

        /// <summary>
        /// Provide the unique name used within the page container
        /// </summary>
        public string Name
        {
            // The container identifies this page by this fixed name, so it should stay unique
            // among open pages.
            get { return "#HOME"; }
        }

        /// <summary>
        /// Can the page be closed
        /// </summary>
        public bool ShowClose
        {
            get { return false; }
        }

        /// <summary>
        /// Is the document loaded in a lock state
        /// </summary>
        public bool DocumentLocked
        {
            get { return false; }
        }

        /// <summary>
        /// Is the page scheduled to close
        /// </summary>
        public bool ClosePending
        {
            get { return false; }
        }

        /// <summary>
        /// What is the current storage state of this document
        /// </summary>
        public StorageState? StorageStatus
        {
            get { return null; }
        }
        #endregion       
        
        /// <summary>
        /// Reference to the page container
        /// </summary>
        public IPageContainer PageContainer
        {
            get { return _pageContainer; }
        }

        /// <summary>
        /// Pinned document locations
        /// </summary>
        public MRUFileCollection DocumentPinnedLocations
        {
            get
            {
                // Loading is lazy and happens only once: the first getter to run reads the
                // settings, and later calls reuse the same collections.
                PinnedEntries_Load();
                return _pinDocumentLocations;
            }
        }

        /// <summary>
        /// Do we have any pinned locations
        /// </summary>
        public bool HavePinnedLocations
        {
            get
            {
                PinnedEntries_Load();
                // Reading this property triggers the load, so the count is taken from settings
                // even if the list binding has not been read yet.
                return (_pinDocumentLocations.Count > 0);
            }
        }

        /// <summary>
        /// Pinned document files
        /// </summary>
        public MRUFileCollection DocumentPinnedFiles
        {
            get
            {
                PinnedEntries_Load();
                return _pinDocumentFiles;
            }
        }

        /// <summary>
        /// Do we have any pinned files
        /// </summary>
        public bool HavePinnedFiles
        {
            get
            {
                PinnedEntries_Load();
                return (_pinDocumentFiles.Count > 0);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Provide command that supports delete for a recent document
        /// </summary>
        public RelayCommand CommandDeleteRecent
        {
            get
            {
                if (_relayCmdDeleteRecent == null)
                    _relayCmdDeleteRecent = new RelayCommand(new Action<object>(ActionDeleteRecent), new Predicate<object>(ActionCanDeleteRecent));

                return _relayCmdDeleteRecent;
            }
        }
        /// <summary>
        /// Action to a recent entry to be removed from the list
        /// </summary>
        /// <param name="objParams"></param>
        private void ActionDeleteRecent(object objParams)
        {
            MRUEntry removeEntry = objParams as MRUEntry;
            if (removeEntry != null)
            {
                // The same entry is removed from both recent lists, because an entry may sit in
                // either one and removing a missing item has no effect.
                PageContainer.DocumentMRULocations.Remove(removeEntry);
                PageContainer.DocumentMRUFiles.Remove(removeEntry);
            }
        }

        /// <summary>
        /// Is the delete of a recent entry supported
        /// </summary>
        /// <param name="objParams"></param>
        /// <returns></returns>
        private bool ActionCanDeleteRecent(object objParam)
        {
            return (objParam is MRUEntry);
        }


        /// <summary>
        /// Provide command that supports delete operation for the pinned support
        /// </summary>
        public RelayCommand CommandDeletePinned
        {
            get
            {
                if (_relayCmdDeletePinned == null)
                    _relayCmdDeletePinned = new RelayCommand(new Action<object>(ActionDeletePinned), new Predicate<object>(ActionCanDeletePinned));

                return _relayCmdDeletePinned;
            }
        }
        /// <summary>
        /// Action for one of the pinned entries to be removed from the list
        /// </summary>
        /// <param name="objParams"></param>
        private void ActionDeletePinned(object objParams)
        {
            MRUEntry removeEntry = objParams as MRUEntry;
            if (removeEntry != null)
            {
                // An entry is removed from both pinned lists because the command does not say
                // which list it came from.
                _pinDocumentLocations.Remove(removeEntry);
                _pinDocumentFiles.Remove(removeEntry);
                // The save is run at once so the pinned state in user settings matches what the
                // page shows.
                PinnedEntries_Save();
            }

            // Both flags are raised even when the parameter was not an entry, so any visibility
            // bound to them refreshes after each attempt.
            RaisePropertyChanged("HavePinnedLocations");
            RaisePropertyChanged("HavePinnedFiles");
        }

        /// <summary>
        /// Is the delete of a pinned operation supported
        /// </summary>
        /// <param name="objParams"></param>
        /// <returns></returns>
        private bool ActionCanDeletePinned(object objParam)
        {
            return (objParam is MRUEntry);
        }


        /// <summary>
        /// Provide command that support pin operation for a recent entry
        /// </summary>
        public RelayCommand CommandPinRecent
        {
            get
            {
                if (_relayCmdPin == null)
                    _relayCmdPin = new RelayCommand(new Action<object>(ActionPinRecent), new Predicate<object>(ActionCanPinRecent));

                return _relayCmdPin;
            }
        }
        /// <summary>
        /// Action to a recent entry to be pinned to the list
        /// </summary>
        /// <param name="objParams"></param>
        private void ActionPinRecent(object objParams)
        {
            MRUEntry pinEntry = objParams as MRUEntry;
            if (pinEntry != null)
            {
                // An entry is pinned only into the list it came from, so a location stays a
                // location and a file stays a file once pinned.
                if (PageContainer.DocumentMRULocations.Contains(pinEntry) == true)
                {
                    PageContainer.DocumentMRULocations.Remove(pinEntry);
                    // Removing the entry from the recent list before adding it to the pinned list
                    // keeps it from showing up in both lists at once.
                    _pinDocumentLocations.AddEntry(pinEntry);
                }
               
                if (PageContainer.DocumentMRUFiles.Contains(pinEntry) == true)
                {
                    PageContainer.DocumentMRUFiles.Remove(pinEntry);
                    _pinDocumentFiles.AddEntry(pinEntry);
                }

                PinnedEntries_Save();
            }
            
            RaisePropertyChanged("HavePinnedLocations");
            RaisePropertyChanged("HavePinnedFiles");
        }

        /// <summary>
        /// Is the pin of a recent entry supported
        /// </summary>
        /// <param name="objParams"></param>
        /// <returns></returns>
        private bool ActionCanPinRecent(object objParam)
        {
            return (objParam is MRUEntry);
        }

        /// <summary>
        /// Provide command that support move up operation for the pinned support
        /// </summary>
        public RelayCommand CommandMoveUp
        {
            get
            {
                if (_relayCmdMoveUp == null)
                    _relayCmdMoveUp = new RelayCommand(new Action<object>(ActionMoveUp), new Predicate<object>(ActionCanMoveUp));

                return _relayCmdMoveUp;
            }
        }
        /// <summary>
        /// Action for the pinned location or file to be moved up the list
        /// </summary>
        /// <param name="objParams"></param>
        private void ActionMoveUp(object objParams)
        {
            MRUEntry actEntry = objParams as MRUEntry;
            if (actEntry != null)
            {
                // Check the location list
                int index = _pinDocumentLocations.IndexOf(actEntry);
                // Index 0 is already at the top and -1 means the entry is not in this list, so
                // both cases are left alone.
                if (index > 0)
                    _pinDocumentLocations.Move(index, index - 1);

                // Check the file list
                index = _pinDocumentFiles.IndexOf(actEntry);
                if (index > 0)
                    _pinDocumentFiles.Move(index, index - 1);

                // The save also runs when nothing moved, which only writes back the same order.
                PinnedEntries_Save();
            }
        }
        /// <summary>
        /// Does the move up operation apply to the object
        /// </summary>
        /// <param name="objParams"></param>
        /// <returns></returns>
        private bool ActionCanMoveUp(object objParam)
        {
            MRUEntry actEntry = objParam as MRUEntry;
            if (actEntry != null)
            {
                int index = _pinDocumentLocations.IndexOf(actEntry);
                // The check against -1 is already covered by the index > 0 test; the move is
                // allowed if the entry can move in either list.
                if (index != -1 && index > 0)
                    return true;

                index = _pinDocumentFiles.IndexOf(actEntry);
                if (index != -1 && index > 0)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Provide command that support move down operation for the pinned support
        /// </summary>
        public RelayCommand CommandMoveDown
        {
            get
            {
                if (_relayCmdMoveDown == null)
                    _relayCmdMoveDown = new RelayCommand(new Action<object>(ActionMoveDown), new Predicate<object>(ActionCanMoveDown));

                return _relayCmdMoveDown;
            }
        }
        /// <summary>
        /// Action for the pinned location or file to be moved down the list
        /// </summary>
        /// <param name="objParams"></param>
        private void ActionMoveDown(object objParams)
        {
            MRUEntry actEntry = objParams as MRUEntry;
            if (actEntry != null)
            {
                // Check the location list
                int index = _pinDocumentLocations.IndexOf(actEntry);
                // For a list of 3, only indexes 0 and 1 can move down; index 2 is last and -1
                // means the entry is absent.
                if (index != -1 && index < (_pinDocumentLocations.Count - 1))
                    _pinDocumentLocations.Move(index, index + 1);

                // Check the file list
                index = _pinDocumentFiles.IndexOf(actEntry);
                if (index != -1 && index < (_pinDocumentFiles.Count - 1))
                    _pinDocumentFiles.Move(index, index + 1);

                PinnedEntries_Save();
            }
        }
        /// <summary>
        /// Does the move down operation apply to the object
        /// </summary>
        /// <param name="objParams"></param>
        /// <returns></returns>
        private bool ActionCanMoveDown(object objParam)
        {
            MRUEntry actEntry = objParam as MRUEntry;
            if (actEntry != null)
            {
                int index = _pinDocumentLocations.IndexOf(actEntry);
                // This mirrors the test in ActionMoveDown, so the command is enabled exactly when
                // a move would change a list.
                if (index != -1 && index < (_pinDocumentLocations.Count - 1))
                    return true;

                index = _pinDocumentFiles.IndexOf(actEntry);
                if (index != -1 && index < (_pinDocumentFiles.Count - 1))
                    return true;
            }
            return false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The page has been activated into the foreground
        /// </summary>
        public void PageActivated()
        {
            // Nothing to do
        }

        /// <summary>
        /// Update the presentation title
        /// </summary>
        public void UpdateTitle()
        {
            // This page does not provide support for any file sources
        }

        /// <summary>
        /// Update the close pending indicator
        /// </summary>
        public void UpdateClosePending(bool pending)
        {
            // Not supported for this page
        }

        #region Pinned entries

        /// <summary>
        /// Load the pin entries
        /// </summary>
        private void PinnedEntries_Load()
        {
            if (_pinDocumentFiles == null)
            {
                IAppFacilitiesService settings = WelmeLio.Core.Architecture.EntityRelationship.ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();
                // Pinned lists use the same limit as the recent-file lists, with a default of 10
                // when the setting is absent.
                int maxFiles = settings.UserSettings.GetValue("File/MaxRecentFiles", 10);
                _pinDocumentLocations = new MRUFileCollection(maxFiles);
                _pinDocumentFiles = new MRUFileCollection(maxFiles);
                // Each settings key belongs to one list, and PinnedEntries_Save writes back to the
                // same keys.
                General.FileListRead(settings.UserSettings, "PinnedListLocation", _pinDocumentLocations);
                General.FileListRead(settings.UserSettings, "PinnedListDocument", _pinDocumentFiles);
            }
        }


        /// <summary>
        /// Save the pin entries
        /// </summary>
        private void PinnedEntries_Save()
        {
            // Only _pinDocumentFiles is checked, because both lists are always created together in
            // PinnedEntries_Load.
            if (_pinDocumentFiles != null)
            {
                IAppFacilitiesService settings = WelmeLio.Core.Architecture.EntityRelationship.ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();
                General.FileListWrite(settings.UserSettings, "PinnedListLocation", "PIN", _pinDocumentLocations);
                General.FileListWrite(settings.UserSettings, "PinnedListDocument", "PIN", _pinDocumentFiles);
            }
        }
        #endregion

        #endregion
    }
}
