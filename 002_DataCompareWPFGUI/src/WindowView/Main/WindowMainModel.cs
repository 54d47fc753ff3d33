/*
 * Main window view model. It owns the page collection (a start page created up front, plus compare
 * pages added on demand) and swaps the panels above and below the pages by type. It also keeps the
 * recent-file lists through the resource service and exposes every command the window binds. Most
 * commands are built by Command, Action or CompareAction, which find the current compare page when
 * they run and are disabled when there is none. Closing takes two steps: pages with unsaved
 * documents are marked close-pending and asked to save. UpdateStatus then calls CheckPageState,
 * which closes marked pages once they are saved and closes the window when its own mark is set and
 * no page is still marked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Macro;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit;
using DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.Params;
using DataApp.Shared.WPFGUI.ViewWindow.TableEditor.Constant;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Direct.Auto;
using DataCompare.Engine.Actions.Direct.Edit;
using DataCompare.Engine.Actions.Direct.EditCompare;
using DataCompare.Engine.Actions.Direct.GridView;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Constant;
using DataCompare.Engine.Helper;
using DataCompare.WPFGUI.ActionView.CompareNavigate;
using DataCompare.WPFGUI.ActionView.Document;
using DataCompare.WPFGUI.Contract;
using DataCompare.WPFGUI.Helper;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Compare;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel;
using DataCompare.WPFGUI.WindowView.Main.Page.Start;
using DataCompare.WPFGUI.WindowView.Main.PanelSuper;
using DataCompare.WPFGUI.WindowView.Main.PanelSub;
using DataCompare.WPFGUI.WindowView.Options;
using DataCompare.WPFGUI.WindowView.Options.Params;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Control.MessageBar;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Interface;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataCompare.WPFGUI.WindowView.Main
{
    /// <summary>
    /// The main window: its pages (the start page and the compare pages), the panels above and
    /// below them, the recent files, and the commands the window binds. Editing commands run on the
    /// current compare page.
    /// </summary>
    public class WindowMainModel : BaseWindowViewModel, IPageContainer, IFileDropHandler
    {
        /// <summary>
        /// Used by AskOpenFile for every file prompt: delimited text by extension first, then all
        /// files.
        /// </summary>
        private const string FileFilter = "Delimited text (*.csv;*.tsv;*.txt)|*.csv;*.tsv;*.txt|All files (*.*)|*.*";

        /// <summary>
        /// The collection is given a start-page factory; the constructor also adds one start page
        /// directly, so index 0 exists before PageCurrent is set.
        /// </summary>
        private readonly CenterPageCollection _pages;
        private readonly MessageBarHostModel _messageBarHost = new MessageBarHostModel();

        /// <summary>
        /// The window's message bar: start messages and notices, closed by Close Current Message.
        /// </summary>
        public MessageBarHostModel MessageBarHost => _messageBarHost;

        /// <summary>
        /// Filled from the resource service's data profiles at construction and again after the
        /// profile editor saves.
        /// </summary>
        private readonly BoundCollection<DataProfile> _clipboardViewProfiles = new BoundCollection<DataProfile>();
        /// <summary>
        /// Resolved on first use through the service locator by the ResourceService property.
        /// </summary>
        private IDataCompareResourceService _resourceService;
        private IPage _pageCurrent;
        private SuperPanelType _superPanelType;
        /// <summary>
        /// Owned by the window: the SuperPanelType setter disposes it, if it is IDisposable, before
        /// replacing it.
        /// </summary>
        private ISuperPanel _superPanelCurrent;
        private SubPanelType _subPanelType;
        /// <summary>
        /// Owned the same way as the top panel, through the SubPanelType setter.
        /// </summary>
        private ISubPanel _subPanelCurrent;
        /// <summary>
        /// Set only by ConfirmClose when every changed page's save started; CheckPageState closes
        /// the window once it is set and no page remains marked.
        /// </summary>
        private bool _closeWindowPending;

        public WindowMainModel()
        {
            _pages = new CenterPageCollection(() => new PageStartModel(this));
            _pages.Add(new PageStartModel(this));
            // Makes the start page current, which also activates it and sets the title.
            PageCurrent = _pages[0];
            // Loaded here so the copy-in-another-format list has entries before the profiles are
            // ever edited.
            RefreshClipboardProfiles();
        }

        protected override void DisposeObject()
        {
            // Setting both types to None disposes the current side panels through their setters.
            SuperPanelType = SuperPanelType.None;
            SubPanelType = SubPanelType.None;
            // Iterates a copy because Detach changes the collection; each page is detached before
            // it is disposed.
            foreach (var page in _pages.ToList())
            {
                _pages.Detach(page);
                page.Dispose();
            }

            base.DisposeObject();
        }

        /// <summary>
        /// The ??= keeps the first located service; if Locate returns null, the lookup is tried
        /// again on the next access.
        /// </summary>
        private IDataCompareResourceService ResourceService => _resourceService ??= ApplicationInstance.Current.Services.Locate<IDataCompareResourceService>();

        #region Container

        /// <summary>
        /// A compare page adds " - " and its title after the product name; the start page shows the
        /// product name alone.
        /// </summary>
        public string InstanceTitle => _pageCurrent is IPageCompare ? $"{AppEnvironment?.ProductName} - {_pageCurrent.Title}" : AppEnvironment?.ProductName;

        public CenterPageCollection Pages => _pages;

        public IPage PageCurrent
        {
            get => _pageCurrent;
            set
            {
                // Compared by reference, so setting the same page again does nothing and
                // PageActivated is not repeated.
                if (!ReferenceEquals(_pageCurrent, value))
                {
                    _pageCurrent = value;
                    RaisePropertyChanged(nameof(PageCurrent));
                    RaisePropertyChanged(nameof(PageIndex));
                    // PageIndex and CompareCurrent both derive from _pageCurrent, so they are
                    // announced with it before the page is told it is active and the title is
                    // refreshed.
                    RaisePropertyChanged(nameof(CompareCurrent));
                    _pageCurrent?.PageActivated();
                    UpdateApplicationTitle();
                }
            }
        }

        /// <summary>
        /// The index of the current page, for the tab control.
        /// </summary>
        public int PageIndex
        {
            // Returns -1 when no page is current. IndexOf runs on each read, so after pages move,
            // raising PageIndex alone is enough to make the value correct.
            get => _pageCurrent == null ? -1 : _pages.IndexOf(_pageCurrent);
            set
            {
                // Out-of-range values, -1 included, are ignored and leave the current page
                // unchanged.
                if (value >= 0 && value < _pages.Count)
                    PageCurrent = _pages[value];
            }
        }

        /// <summary>
        /// Null when the current page is the start page or any other page that is not a compare
        /// page.
        /// </summary>
        public IPageCompare CompareCurrent => _pageCurrent as IPageCompare;

        public SuperPanelType SuperPanelType
        {
            get => _superPanelType;
            set
            {
                // Only on a real change is the old panel disposed and replaced; Navigation gets a
                // new PanelNavigationModel, and every other value leaves no panel.
                if (SetAndNotify(ref _superPanelType, value))
                {
                    (_superPanelCurrent as IDisposable)?.Dispose();
                    _superPanelCurrent = _superPanelType == SuperPanelType.Navigation ? new PanelNavigationModel(this) : null;
                    RaisePropertyChanged(nameof(SuperPanelCurrent));
                }
            }
        }

        public ISuperPanel SuperPanelCurrent => _superPanelCurrent;

        public SubPanelType SubPanelType
        {
            get => _subPanelType;
            set
            {
                if (SetAndNotify(ref _subPanelType, value))
                {
                    (_subPanelCurrent as IDisposable)?.Dispose();
                    // Only DocumentProperties makes a panel. It reads all its values again
                    // whenever this window announces CompareCurrent, as the PageCurrent setter and
                    // UpdateStatus do.
                    _subPanelCurrent = _subPanelType == SubPanelType.DocumentProperties ? new PanelDocumentPropertiesModel(this) : null;
                    RaisePropertyChanged(nameof(SubPanelCurrent));
                }
            }
        }

        public ISubPanel SubPanelCurrent => _subPanelCurrent;

        /// <summary>
        /// The data profiles offered for copying in another format.
        /// </summary>
        public BoundCollection<DataProfile> ClipboardViewProfiles => _clipboardViewProfiles;

        public MRUFileCollection DocumentMRULocations => ResourceService.MRUFilesLocation;

        public MRUFileCollection DocumentMRUFiles => ResourceService.MRUFilesDocument;

        /// <summary>
        /// True while the application runs without a full licence.
        /// </summary>
        public bool IsLite => AppLicenses?.ApplicationMode != ApplicationMode.Full;

        /// <summary>
        /// Opens a new compare page with the file on its left.
        /// </summary>
        public void Compare_Open(string fileName)
        {
            // Always creates and selects a new page; an empty or null name leaves that page with
            // no document.
            var page = Compare_New();
            if (!string.IsNullOrEmpty(fileName))
                page.Document_Open(CommandSide.Left, fileName);
        }

        public void Document_AfterSave(PanelDocumentModel documentModel)
        {
            // A document without a file name is not added to the recent files, but the status is
            // refreshed either way.
            if (!string.IsNullOrEmpty(documentModel?.FileName))
                DocumentMRUFiles.AddEntry(documentModel.FileName);
            UpdateStatus();
        }

        public void Options_Show()
        {
            // The options window edits this parameters object; its TotalChangeCount is read right
            // after ShowViewInline returns to decide whether anything is reloaded.
            var parameters = new OptionsParams(AppFacilities.AppSettings, AppFacilities.UserSettings);
            ViewManager.ShowViewInline<WindowOptionsModel>(this, model => model.Parameters = parameters);

            if (parameters.TotalChangeCount > 0)
            {
                // Resource settings and defaults are refreshed first, so each compare page reads
                // the new values when it refreshes.
                ResourceService.RefreshSettings();
                ResourceService.RefreshDefaultValues();
                foreach (var page in _pages.Iterate<IPageCompare>())
                    page.RefreshSettings();
            }
        }

        /// <summary>
        /// Clears the close marks of the pages and the window's; true when any page's was set.
        /// </summary>
        public bool ResetClosePending()
        {
            // The window's own mark is cleared without affecting the result. For example, with two
            // marked pages and one unmarked, both marks are cleared and the method returns true.
            bool result = false;
            _closeWindowPending = false;
            // ToList copies the marked pages before UpdateClosePending changes their state.
            foreach (var page in _pages.Where(page => page.ClosePending).ToList())
            {
                page.UpdateClosePending(false);
                result = true;
            }
            return result;
        }

        public void UpdateApplicationTitle()
        {
            RaisePropertyChanged(nameof(InstanceTitle));
        }

        /// <summary>
        /// Closes the pages marked to close once their documents are saved.
        /// </summary>
        public void CheckPageState()
        {
            // A marked page closes only when it is idle and has no unsaved documents, so a save
            // still running or one that failed keeps it open. The list is copied because ClosePage
            // removes pages from _pages.
            foreach (var page in _pages.Iterate<IPageCompare>().Where(page => page.ClosePending && !page.IsProcessing && !page.Documents_HaveChanged()).ToList())
                ClosePage(page);

            // The window closes once the saves asked for on closing it have ended.
            if (_closeWindowPending && !_pages.Any(page => page.ClosePending))
            {
                // Cleared before closing, so a later CheckPageState call does not ask to close the
                // view again.
                _closeWindowPending = false;
                ViewManager.CloseView(this, this);
            }
        }

        /// <summary>
        /// Raises only IsProcessing; closing pages and requerying commands are left to
        /// UpdateStatus.
        /// </summary>
        public void UpdateProgress()
        {
            RaisePropertyChanged(nameof(IsProcessing));
        }

        public void UpdateStatus()
        {
            // Announces IsProcessing and CompareCurrent, lets CheckPageState close pages whose
            // saves finished, then raises WPF's RequerySuggested so commands listening to it
            // re-evaluate.
            RaisePropertyChanged(nameof(IsProcessing));
            RaisePropertyChanged(nameof(CompareCurrent));
            CheckPageState();
            CommandManager.InvalidateRequerySuggested();
        }

        public void UpdateLiteMessage()
        {
            RaisePropertyChanged(nameof(IsLite));
        }

        /// <summary>
        /// Follows only the current compare page; the start page gives false.
        /// </summary>
        public bool IsProcessing => CompareCurrent?.IsProcessing == true;

        /// <summary>
        /// Asks to save changed documents; false keeps the window open. After "Yes" the window
        /// closes when the saves end (CheckPageState), or stays open when one could not start or fails.
        /// </summary>
        public bool ConfirmClose()
        {
            // Only compare pages are checked; with none changed, the window may close without a
            // prompt.
            var changed = _pages.Iterate<IPageCompare>().Where(page => page.Documents_HaveChanged()).ToList();
            if (changed.Count == 0)
                return true;

            var message = new MsgActionConfirmSingle
            {
                Name = "Confirm Close",
                Message = "Some documents have changed. Would you like to save them?",
                ShowCancel = true
            };
            // After the prompt, Cancelled keeps the window open and Proceed saves; when neither is
            // set, the method returns true and the window closes without saving.
            ApplicationInstance.Current.Mediator.SendOne(this, message);
            if (message.Cancelled)
                return false;

            if (message.Proceed)
            {
                // The &= clears saving when any page's save does not start, but every page is
                // still marked and asked to save.
                bool saving = true;
                foreach (var page in changed)
                {
                    page.UpdateClosePending(true);
                    saving &= page.Documents_Save(false);
                }
                // When all saves started, the window waits for CheckPageState to close it;
                // otherwise every mark is cleared so nothing closes later on its own.
                _closeWindowPending = saving;
                if (!saving)
                    ResetClosePending();
                // Returns false even after saves start: the window closes later through
                // CheckPageState.
                return false;
            }

            return true;
        }

        private PageCompareModel Compare_New()
        {
            var page = new PageCompareModel(this);
            // Add returns the new page's index, and assigning it to PageIndex makes that page
            // current and activates it.
            PageIndex = _pages.Add(page);
            return page;
        }

        /// <summary>
        /// Lets the open and import commands run from the start page by creating a compare page
        /// there.
        /// </summary>
        private IPageCompare CompareCurrentOrNew() => CompareCurrent ?? Compare_New();

        /// <summary>
        /// Closes the page, or saves its changed documents and closes it when they are saved.
        /// </summary>
        private void ClosePageCompare(IPageCompare page)
        {
            // An unchanged page closes at once; a changed one is marked and saved, and
            // CheckPageState closes it after the save.
            if (!page.Documents_HaveChanged())
                ClosePage(page);
            else
            {
                page.UpdateClosePending(true);
                // If the save does not start, the mark is removed so the page stays open and is
                // not closed later.
                if (!page.Documents_Save(false))
                    page.UpdateClosePending(false);
            }
        }

        /// <summary>
        /// The compare pages a close-all closes: all ("A"), all but the current one ("E"), or
        /// those with no unsaved changes ("S").
        /// </summary>
        private IEnumerable<IPageCompare> PagesToClose(object objParam)
        {
            // The parameter defaults to "A", and any value other than "E" or "S" also falls to the
            // default, closing every compare page.
            switch (objParam.GetParameter("A"))
            {
                case "E":
                    // Evaluated lazily; callers call ToList on the result before closing pages, so
                    // removals do not disturb the enumeration.
                    return _pages.Iterate<IPageCompare>().Where(page => !ReferenceEquals(page, CompareCurrent));
                case "S":
                    return _pages.Iterate<IPageCompare>().Where(page => !page.Documents_HaveChanged());
                default:
                    return _pages.Iterate<IPageCompare>();
            }
        }

        private void ClosePage(IPage page)
        {
            // The index and the current flag are read before removal, while the page is still in
            // the collection.
            int index = _pages.IndexOf(page);
            bool current = ReferenceEquals(page, _pageCurrent);
            _pages.Remove(page);
            page.Dispose();
            // The page now at the same index becomes current, or the new last page when the last
            // was closed. For example, closing index 2 of three pages gives Math.Min(2, 1) and
            // selects index 1.
            if (current)
                PageIndex = Math.Min(index, _pages.Count - 1);
            else
                RaisePropertyChanged(nameof(PageIndex));
        }

        private void RefreshClipboardProfiles()
        {
            // A missing service or profile list loads an empty collection.
            _clipboardViewProfiles.Load(ResourceService?.DataProfiles?.ToList() ?? Enumerable.Empty<DataProfile>());
        }

        #endregion

        #region Command helpers

        private RelayCommand Command(Action<IPageCompare, object> execute, Func<IPageCompare, object, bool> canExecute = null)
        {
            // CompareCurrent is read on every call, so one cached command follows whichever page
            // is current; execute checks it again because the page may change between the query
            // and the run.
            return new RelayCommand(
                objParam => { if (CompareCurrent != null) execute(CompareCurrent, objParam); },
                objParam => CompareCurrent != null && (canExecute == null || canExecute(CompareCurrent, objParam)));
        }

        /// <summary>
        /// A command running a new action on the current compare page.
        /// </summary>
        private RelayCommand Action(Func<object, ICommandAction> create, Func<ActionContext, object, bool> canExecute)
        {
            // Disabled while the page processes; a new action is created from the parameter on
            // each run and processed with that same parameter.
            return Command(
                (page, objParam) => page.ProcessCommandAction(create(objParam), objParam),
                (page, objParam) => !page.IsProcessing && canExecute(page.ActionContext, objParam));
        }

        /// <summary>
        /// A comparison edit on the side and scope the parameter names, as in "LS" or "RD".
        /// </summary>
        private RelayCommand CompareAction(Func<ICommandAction> create, Func<ActionContext, EditScope, CommandSide, bool> canExecute)
        {
            return Command(
                (page, objParam) =>
                {
                    // The side is set only on actions derived from CmdActionBase; the scope,
                    // Selection when the parameter names none, is passed as the action parameter.
                    var action = create();
                    if (action is Engine.Actions.Shared.CmdActionBase actionBase)
                        actionBase.Orientation = objParam.ExtractSide();
                    page.ProcessCommandAction(action, objParam.ExtractScope() ?? EditScope.Selection);
                },
                (page, objParam) => !page.IsProcessing && canExecute(page.ActionContext, objParam.ExtractScope() ?? EditScope.Selection, objParam.ExtractSide()));
        }

        /// <summary>
        /// Backing fields for the commands; each property fills its field with ??= on first read
        /// and returns the same instance afterwards.
        /// </summary>
        private RelayCommand _cmdOpenRecentLocation, _cmdOpenRecentFile, _cmdMessageBarClose, _cmdShowNavigationPanel,
            _cmdShowDocumentProperties, _cmdDetailCloseCurrent, _cmdLocationOpen, _cmdShowActivityPanel, _cmdActivityCloseCurrent,
            _cmdCompareNew, _cmdCompareOpen, _cmdCompareClose, _cmdCompareSaveAll, _cmdCompareCloseAll,
            _cmdDocumentNewClipboard, _cmdDocumentNewImport, _cmdDocumentImportClipboard, _cmdDocumentOpen, _cmdDocumentClose,
            _cmdDocumentSendLeft, _cmdDocumentSendRight, _cmdDocumentSave, _cmdDocumentSaveAs, _cmdDocumentReload,
            _cmdDocumentRefresh, _cmdDocumentLock, _cmdDocumentCopyPath, _cmdCut, _cmdCopy, _cmdCopyHTML, _cmdCopyMarkdown,
            _cmdCopyColumnNames, _cmdCopyColumnNameList, _cmdCopyOther, _cmdPaste, _cmdDelete, _cmdAutoSizeColumnWidth,
            _cmdSetLineHeightMode, _cmdZoom, _cmdSelect, _cmdUndo, _cmdRedo, _cmdColumnRename, _cmdColumnsDelete,
            _cmdRowsSort, _cmdRowsSortClear, _cmdRowsDelete, _cmdRowsDeleteEmpty, _cmdRowsDeleteDuplicate, _cmdCellsEdit,
            _cmdCellsClear, _cmdClearCompare, _cmdNavigateColumn, _cmdShowColumnPanel, _cmdNavigateRow, _cmdShowRowPanel,
            _cmdNavigateCell, _cmdShowCellPanel, _cmdColumnAddMissingEmpty, _cmdColumnAddMissingFull, _cmdColumnDeleteExtra,
            _cmdRowAddMissingEmpty, _cmdRowAddMissingKey, _cmdRowAddMissingFull, _cmdRowDeleteExtra, _cmdCellUpdateDifferent,
            _cmdCellUpdateMissing, _cmdCellDeleteDifferent, _cmdDataProfilesEdit, _cmdOptions, _cmdAbout, _cmdCheckNetwork,
            _cmdCheckVersion, _cmdManageLicenses;

        #endregion

        #region Window commands

        /// <summary>
        /// Shares ActionLocationOpen with CommandLocationOpen; a recent-location entry passes its
        /// folder as the parameter.
        /// </summary>
        public ICommand CommandOpenRecentLocation => _cmdOpenRecentLocation ??= new RelayCommand(ActionLocationOpen);

        /// <summary>
        /// Enabled only for a string that names an existing file; a null parameter becomes an empty
        /// string, for which File.Exists is false.
        /// </summary>
        public ICommand CommandOpenRecentFile => _cmdOpenRecentFile ??= new RelayCommand(
            objParam => OpenDocument(objParam as string), objParam => File.Exists(objParam as string ?? string.Empty));

        public ICommand CommandMessageBarClose => _cmdMessageBarClose ??= new RelayCommand(
            objParam => _messageBarHost.CloseMessageBar(), objParam => _messageBarHost.HaveMessages);

        /// <summary>
        /// Toggles the top panel: from Navigation it turns to None, from any other type to
        /// Navigation.
        /// </summary>
        public ICommand CommandShowNavigationPanel => _cmdShowNavigationPanel ??= new RelayCommand(
            objParam => SuperPanelType = SuperPanelType == SuperPanelType.Navigation ? SuperPanelType.None : SuperPanelType.Navigation);

        public ICommand CommandShowDocumentProperties => _cmdShowDocumentProperties ??= new RelayCommand(
            objParam => SubPanelType = SubPanelType == SubPanelType.DocumentProperties ? SubPanelType.None : SubPanelType.DocumentProperties);

        /// <summary>
        /// Closes the bottom panel; disabled when none is shown.
        /// </summary>
        public ICommand CommandDetailCloseCurrent => _cmdDetailCloseCurrent ??= new RelayCommand(
            objParam => SubPanelType = SubPanelType.None, objParam => SubPanelType != SubPanelType.None);

        public ICommand CommandLocationOpen => _cmdLocationOpen ??= new RelayCommand(ActionLocationOpen);

        /// <summary>
        /// The panel type comes from the parameter, defaulting to None; the page decides whether
        /// that type can be shown.
        /// </summary>
        public ICommand CommandShowActivityPanel => _cmdShowActivityPanel ??= Command(
            (page, objParam) => page.ShowActivityPanel(objParam.GetParameter(ActivityPanelType.None)),
            (page, objParam) => page.CanShowActivityPanel(objParam.GetParameter(ActivityPanelType.None)));

        public ICommand CommandActivityCloseCurrent => _cmdActivityCloseCurrent ??= Command(
            (page, objParam) => page.CloseActivityPanel(), (page, objParam) => page.CanCloseActivityPanel());

        /// <summary>
        /// Shows the navigation panel with the folder given, or one picked through a file in it.
        /// </summary>
        private void ActionLocationOpen(object objParam)
        {
            // Without a folder parameter, the user picks a file and its directory is used;
            // cancelling the dialog ends the command.
            string folder = objParam as string;
            if (string.IsNullOrEmpty(folder))
            {
                string fileName = AskOpenFile();
                if (fileName == null)
                    return;
                folder = Path.GetDirectoryName(fileName);
            }

            // The navigation panel is shown first so its model exists; the folder enters the
            // recent locations only when Location_Open reports success.
            SuperPanelType = SuperPanelType.Navigation;
            if ((_superPanelCurrent as PanelNavigationModel)?.Location_Open(folder) == true)
                DocumentMRULocations.AddEntry(folder);
        }

        #endregion

        #region Compare and document commands

        public ICommand CommandCompareNew => _cmdCompareNew ??= new RelayCommand(objParam => Compare_New());

        public ICommand CommandCompareOpen => _cmdCompareOpen ??= new RelayCommand(objParam =>
        {
            // A string parameter is opened directly; otherwise the file dialog is shown, and
            // cancelling it opens nothing.
            string fileName = objParam as string ?? AskOpenFile();
            if (fileName != null)
                Compare_Open(fileName);
        });

        public ICommand CommandCompareClose => _cmdCompareClose ??= Command(
            (page, objParam) => ClosePageCompare(page), (page, objParam) => !page.IsProcessing);

        /// <summary>
        /// Enabled when any compare page can save; running it asks every compare page to save, not
        /// only those that can.
        /// </summary>
        public ICommand CommandCompareSaveAll => _cmdCompareSaveAll ??= new RelayCommand(
            objParam => { foreach (var page in _pages.Iterate<IPageCompare>().ToList()) page.Documents_Save(false); },
            objParam => _pages.Iterate<IPageCompare>().Any(page => page.Documents_CanSave()));

        /// <summary>
        /// Enabled when at least one page in the chosen set is idle.
        /// </summary>
        public ICommand CommandCompareCloseAll => _cmdCompareCloseAll ??= new RelayCommand(
            objParam => { foreach (var page in PagesToClose(objParam).ToList()) ClosePageCompare(page); },
            objParam => PagesToClose(objParam).Any(page => !page.IsProcessing));

        /// <summary>
        /// Creates the new compare page first, so the page remains even if the clipboard text
        /// yields no cells.
        /// </summary>
        public ICommand CommandDocumentNewClipboard => _cmdDocumentNewClipboard ??= new RelayCommand(
            objParam => NewClipboardDocument(Compare_New()), objParam => ClipboardHelper.HasText());

        public ICommand CommandDocumentNewImport => _cmdDocumentNewImport ??= new RelayCommand(objParam =>
        {
            string fileName = AskOpenFile();
            if (fileName == null)
                return;

            var userSettings = AppFacilities.UserSettings;
            // The CSV load configuration starts from defaults, then the app settings and defaults
            // are applied; the adapter goes to the current compare page or a new one.
            var configuration = DataApp.Shared.Engine.Helper.ConfigurationExtensions.CreateDefault_LoadCSV()
                .ApplySettings(AppFacilities.AppSettings, false).ApplyDefaults(AppFacilities.AppSettings, false);
            var adapter = AdapterMacros.CreateCSVFileAdaptor(fileName, configuration, userSettings.FetchExchangeOptionsFile(true));
            CompareCurrentOrNew().Document_New(adapter, null);
        }, objParam => CompareCurrent?.IsProcessing != true);

        /// <summary>
        /// Pastes the clipboard into the current document, reading text with the clipboard options.
        /// </summary>
        public ICommand CommandDocumentImportClipboard => _cmdDocumentImportClipboard ??= Action(objParam => new CmdActionPasteView
        {
            AutoDetectOptions = AppFacilities.UserSettings.FetchExchangeOptionsClipboard()
        }, CmdActionPasteView.CanExecute);

        /// <summary>
        /// A string parameter opens directly; otherwise the dialog is shown, and OpenDocument
        /// ignores an empty or cancelled result.
        /// </summary>
        public ICommand CommandDocumentOpen => _cmdDocumentOpen ??= new RelayCommand(objParam => OpenDocument(objParam as string ?? AskOpenFile()));

        /// <summary>
        /// Closes the current document, saving it first when it changed, or the compare page given
        /// (a middle click on its tab).
        /// </summary>
        public ICommand CommandDocumentClose => _cmdDocumentClose ??= new RelayCommand(objParam =>
        {
            // A page parameter closes that whole page. Otherwise this call only saves a changed
            // document, and an unchanged one is closed, so a changed document needs a second call
            // once it is saved.
            if (objParam is IPageCompare page)
                ClosePageCompare(page);
            else if (CompareCurrent?.DocumentCurrent?.Document_HasChanged() == true)
                CompareCurrent.DocumentCurrent.Document_Save(true);
            else
                CompareCurrent?.Document_Close(CompareCurrent.DocumentCurrent);
        }, objParam => objParam is IPageCompare page ? !page.IsProcessing : CompareCurrent?.DocumentCurrent != null && !CompareCurrent.IsProcessing);

        /// <summary>
        /// Opens the file given, or one asked for, on the left.
        /// </summary>
        public ICommand CommandDocumentSendLeft => _cmdDocumentSendLeft ??= new RelayCommand(
            objParam => SendDocument(CommandSide.Left, objParam as string ?? AskOpenFile()), objParam => objParam == null || objParam is string);

        /// <summary>
        /// Like the left command: enabled with no parameter or a string parameter; any other object
        /// disables it.
        /// </summary>
        public ICommand CommandDocumentSendRight => _cmdDocumentSendRight ??= new RelayCommand(
            objParam => SendDocument(CommandSide.Right, objParam as string ?? AskOpenFile()), objParam => objParam == null || objParam is string);

        /// <summary>
        /// Uses Document_CanSaveAs as its test, the same test as Save As.
        /// </summary>
        public ICommand CommandDocumentSave => _cmdDocumentSave ??= Command(
            (page, objParam) => page.DocumentCurrent.Document_Save(false), (page, objParam) => page.DocumentCurrent?.Document_CanSaveAs() == true);

        public ICommand CommandDocumentSaveAs => _cmdDocumentSaveAs ??= Command(
            (page, objParam) => page.DocumentCurrent.Document_SaveAs(false), (page, objParam) => page.DocumentCurrent?.Document_CanSaveAs() == true);

        /// <summary>
        /// Needs a non-empty file name on the current document and an idle page.
        /// </summary>
        public ICommand CommandDocumentReload => _cmdDocumentReload ??= Command(
            (page, objParam) => page.DocumentCurrent.Document_Reload(), (page, objParam) => !string.IsNullOrEmpty(page.DocumentCurrent?.FileName) && !page.IsProcessing);

        public ICommand CommandDocumentRefresh => _cmdDocumentRefresh ??= Command(
            (page, objParam) => page.DocumentCurrent.Document_Refresh(), (page, objParam) => page.DocumentCurrent != null && !page.IsProcessing);

        public ICommand CommandDocumentLock => _cmdDocumentLock ??= Action(objParam => new CmdActionDocumentLock(), CmdActionDocumentLock.CanExecute);

        public ICommand CommandDocumentCopyPath => _cmdDocumentCopyPath ??= Command((page, objParam) =>
        {
            string fileName = page.DocumentCurrent.FileName;
            // The default is Full, copying the whole path; Path copies the directory and Name the
            // file name with its extension.
            switch (objParam.GetParameter(PathPart.Full))
            {
                case PathPart.Path:
                    ClipboardHelper.SetText(Path.GetDirectoryName(fileName));
                    break;
                case PathPart.Name:
                    ClipboardHelper.SetText(Path.GetFileName(fileName));
                    break;
                default:
                    ClipboardHelper.SetText(fileName);
                    break;
            }
        }, (page, objParam) => !string.IsNullOrEmpty(page.DocumentCurrent?.FileName));

        private void OpenDocument(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            // Opens into the current compare page or a new one, adding the file to the recent
            // files only when Document_Open reports success.
            if (CompareCurrentOrNew().Document_Open(fileName))
                DocumentMRUFiles.AddEntry(fileName);
        }

        private void SendDocument(CommandSide side, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            // Same as OpenDocument, but on the side given.
            if (CompareCurrentOrNew().Document_Open(side, fileName))
                DocumentMRUFiles.AddEntry(fileName);
        }

        /// <summary>
        /// Files dropped on the tabs open as documents (IFileDropHandler); the others are handed on.
        /// </summary>
        public string[] OfferFiles(string[] paths)
        {
            // Each existing file opens in turn through OpenDocument; paths that are not files,
            // such as folders, are returned for other handlers.
            foreach (string fileName in paths.Where(File.Exists))
                OpenDocument(fileName);
            return paths.Where(path => !File.Exists(path)).ToArray();
        }

        private void NewClipboardDocument(IPageCompare page)
        {
            // The clipboard text is parsed with the user's clipboard options and the paste CSV
            // defaults; a null block leaves the page without a document.
            var options = AppFacilities.UserSettings.FetchExchangeOptionsClipboard();
            var cellBlock = DataApp.Shared.Engine.Helper.CellBlockExtensions.ToCellBlock(
                ClipboardHelper.GetClipboardText(), options, DataApp.Shared.Engine.Helper.ConfigurationExtensions.CreateDefault_PasteCSV());
            if (cellBlock == null)
                return;

            // The cells are copied into a new table and wrapped in a document named "Clipboard"
            // with the default CSV load configuration.
            var table = new Table();
            table.TransferDataFrom(cellBlock);
            page.Document_New(new DataDocument("Clipboard", table, DataApp.Shared.Engine.Helper.ConfigurationExtensions.CreateDefault_LoadCSV()
                .ApplySettings(AppFacilities.AppSettings, false).ApplyDefaults(AppFacilities.AppSettings, false)));
        }

        private string AskOpenFile()
        {
            var message = new MsgShowOpenFile { Filter = FileFilter };
            // Null unless SendOne returns true and the dialog reports Proceed.
            return ApplicationInstance.Current.Mediator.SendOne(this, message) && message.Proceed ? message.FileName : null;
        }

        #endregion

        #region Editing commands

        /// <summary>
        /// Each editing command here is built through Action: it is disabled with no compare page
        /// or while that page processes, and otherwise follows the action's static CanExecute.
        /// </summary>
        public ICommand CommandCut => _cmdCut ??= Action(objParam => new CmdActionCutView(), CmdActionCutView.CanExecute);

        public ICommand CommandCopy => _cmdCopy ??= Action(objParam => new CmdActionCopyView(), CmdActionCopyView.CanExecute);

        public ICommand CommandCopyHTML => _cmdCopyHTML ??= Action(objParam => new CmdActionCopyHTML(), CmdActionCopyHTML.CanExecute);

        public ICommand CommandCopyMarkdown => _cmdCopyMarkdown ??= Action(objParam => new CmdActionCopyMarkdown(), CmdActionCopyMarkdown.CanExecute);

        /// <summary>
        /// Copies the column names in the default copy format, on one line.
        /// </summary>
        public ICommand CommandCopyColumnNames => _cmdCopyColumnNames ??= Action(
            objParam => new CmdActionCopyColumnNamesView { DefaultFormat = DataApp.Shared.Engine.Helper.ConfigurationExtensions.CreateDefault_CopyCSV() },
            CmdActionCopyColumnNamesView.CanExecute);

        /// <summary>
        /// Copies the column names one per line.
        /// </summary>
        public ICommand CommandCopyColumnNameList => _cmdCopyColumnNameList ??= Action(
            objParam => new CmdActionCopyColumnNamesView(), CmdActionCopyColumnNamesView.CanExecute);

        /// <summary>
        /// Copies the selection in the format of the data profile given.
        /// </summary>
        public ICommand CommandCopyOther => _cmdCopyOther ??= Command(
            (page, objParam) => page.ProcessCommandAction(new CmdActionCopyView { DefaultFormat = (objParam as DataProfile)?.ToConfiguration(true) }, null),
            (page, objParam) => objParam is DataProfile && !page.IsProcessing && CmdActionCopyView.CanExecute(page.ActionContext, null));

        /// <summary>
        /// Builds the same paste action as the clipboard import command, under a separate cached
        /// instance.
        /// </summary>
        public ICommand CommandPaste => _cmdPaste ??= Action(objParam => new CmdActionPasteView
        {
            AutoDetectOptions = AppFacilities.UserSettings.FetchExchangeOptionsClipboard()
        }, CmdActionPasteView.CanExecute);

        public ICommand CommandDelete => _cmdDelete ??= Action(objParam => new CmdActionDeleteView(), CmdActionDeleteView.CanExecute);

        /// <summary>
        /// Adds a check that the resolved side has a presenter before the action's own test runs.
        /// </summary>
        public ICommand CommandAutoSizeColumnWidth => _cmdAutoSizeColumnWidth ??= Action(objParam => new CmdActionAutoSizeColumnWidth(),
            (context, objParam) => context.ResolveSide().Presenter != null && CmdActionAutoSizeColumnWidth.CanExecute(context, objParam));

        public ICommand CommandSetLineHeightMode => _cmdSetLineHeightMode ??= Action(objParam => new CmdActionSetLineHeightMode(),
            (context, objParam) => context.ResolveSide().Presenter != null && CmdActionSetLineHeightMode.CanExecute(context, objParam));

        public ICommand CommandZoom => _cmdZoom ??= Action(objParam => new CmdActionZoom(), CmdActionZoom.CanExecute);

        public ICommand CommandSelect => _cmdSelect ??= Action(objParam => new CmdActionSelect(), CmdActionSelect.CanExecute);

        /// <summary>
        /// Undo and redo are built with the page's action context, and their enabled state is
        /// tested against the Selected side rather than the command parameter.
        /// </summary>
        public ICommand CommandUndo => _cmdUndo ??= Command(
            (page, objParam) => page.ProcessCommandAction(new CmdActionUndo(page.ActionContext), objParam),
            (page, objParam) => !page.IsProcessing && CmdActionUndo.CanExecute(page.ActionContext, CommandSide.Selected));

        public ICommand CommandRedo => _cmdRedo ??= Command(
            (page, objParam) => page.ProcessCommandAction(new CmdActionRedo(page.ActionContext), objParam),
            (page, objParam) => !page.IsProcessing && CmdActionRedo.CanExecute(page.ActionContext, CommandSide.Selected));

        public ICommand CommandColumnRename => _cmdColumnRename ??= Action(objParam => new CmdActionColumnRename(), CmdActionColumnRename.CanExecute);

        public ICommand CommandColumnsDelete => _cmdColumnsDelete ??= Action(objParam => new CmdActionColumnsDelete(), CmdActionColumnsDelete.CanExecute);

        public ICommand CommandRowsSort => _cmdRowsSort ??= Action(objParam => new CmdActionRowSortView(), CmdActionRowSortView.CanExecute);

        public ICommand CommandRowsSortClear => _cmdRowsSortClear ??= Action(objParam => new CmdActionRowSortClearView(), CmdActionRowSortClearView.CanExecute);

        public ICommand CommandRowsDelete => _cmdRowsDelete ??= Action(objParam => new CmdActionRowsDelete(), CmdActionRowsDelete.CanExecute);

        public ICommand CommandRowsDeleteEmpty => _cmdRowsDeleteEmpty ??= Action(objParam => new CmdActionRowsDeleteEmpty(), CmdActionRowsDeleteEmpty.CanExecute);

        public ICommand CommandRowsDeleteDuplicate => _cmdRowsDeleteDuplicate ??= Action(objParam => new CmdActionRowsDeleteDuplicate(), CmdActionRowsDeleteDuplicate.CanExecute);

        public ICommand CommandCellsEdit => _cmdCellsEdit ??= Action(objParam => new CmdActionCellsEdit(), CmdActionCellsEdit.CanExecute);

        public ICommand CommandCellsClear => _cmdCellsClear ??= Action(objParam => new CmdActionCellsClear(), CmdActionCellsClear.CanExecute);

        #endregion

        #region Comparison commands

        /// <summary>
        /// Needs a current compare page that holds a comparison and is idle.
        /// </summary>
        public ICommand CommandClearCompare => _cmdClearCompare ??= Command(
            (page, objParam) => page.ClearDocumentCompare(), (page, objParam) => page.HaveCompareDocument && !page.IsProcessing);

        /// <summary>
        /// Built with Action, so each navigation is disabled while the page processes and otherwise
        /// follows that action's CanExecute.
        /// </summary>
        public ICommand CommandNavigateColumn => _cmdNavigateColumn ??= Action(objParam => new CmdActionColumnNavigate(), CmdActionColumnNavigate.CanExecute);

        public ICommand CommandNavigateRow => _cmdNavigateRow ??= Action(objParam => new CmdActionRowNavigate(), CmdActionRowNavigate.CanExecute);

        public ICommand CommandNavigateCell => _cmdNavigateCell ??= Action(objParam => new CmdActionCellNavigate(), CmdActionCellNavigate.CanExecute);

        public ICommand CommandShowColumnPanel => _cmdShowColumnPanel ??= ShowBlockPanel(BlockPanelType.ColumnNavigate);

        public ICommand CommandShowRowPanel => _cmdShowRowPanel ??= ShowBlockPanel(BlockPanelType.RowNavigate);

        public ICommand CommandShowCellPanel => _cmdShowCellPanel ??= ShowBlockPanel(BlockPanelType.CellNavigateXY);

        /// <summary>
        /// Sets which navigation block the current document panel shows; enabled only when the page
        /// has a current document and a comparison.
        /// </summary>
        private RelayCommand ShowBlockPanel(BlockPanelType blockPanel)
        {
            return Command((page, objParam) => page.DocumentCurrent.BlockPanel = blockPanel,
                (page, objParam) => page.DocumentCurrent != null && page.HaveCompareDocument);
        }

        /// <summary>
        /// In each comparison edit, the parameter chooses side and scope through CompareAction. The
        /// add or update mode is given both to the action and to its CanExecute check, so the test
        /// matches what runs.
        /// </summary>
        public ICommand CommandColumnAddMissingEmpty => _cmdColumnAddMissingEmpty ??= CompareAction(
            () => new CmdActionColumnAddExtra { AddMode = CompareAdd.Empty },
            (context, scope, side) => CmdActionColumnAddExtra.CanExecute(context, scope, side, CompareAdd.Empty));

        public ICommand CommandColumnAddMissingFull => _cmdColumnAddMissingFull ??= CompareAction(
            () => new CmdActionColumnAddExtra { AddMode = CompareAdd.Full },
            (context, scope, side) => CmdActionColumnAddExtra.CanExecute(context, scope, side, CompareAdd.Full));

        public ICommand CommandColumnDeleteExtra => _cmdColumnDeleteExtra ??= CompareAction(
            () => new CmdActionColumnDeleteExtra(), (context, scope, side) => CmdActionColumnDeleteExtra.CanExecute(context, scope, side));

        public ICommand CommandRowAddMissingEmpty => _cmdRowAddMissingEmpty ??= CompareAction(
            () => new CmdActionRowAddMissing { AddMode = CompareAdd.Empty },
            (context, scope, side) => CmdActionRowAddMissing.CanExecute(context, scope, side, CompareAdd.Empty));

        public ICommand CommandRowAddMissingKey => _cmdRowAddMissingKey ??= CompareAction(
            () => new CmdActionRowAddMissing { AddMode = CompareAdd.Key },
            (context, scope, side) => CmdActionRowAddMissing.CanExecute(context, scope, side, CompareAdd.Key));

        public ICommand CommandRowAddMissingFull => _cmdRowAddMissingFull ??= CompareAction(
            () => new CmdActionRowAddMissing { AddMode = CompareAdd.Full },
            (context, scope, side) => CmdActionRowAddMissing.CanExecute(context, scope, side, CompareAdd.Full));

        public ICommand CommandRowDeleteExtra => _cmdRowDeleteExtra ??= CompareAction(
            () => new CmdActionRowDeleteExtra(), (context, scope, side) => CmdActionRowDeleteExtra.CanExecute(context, scope, side));

        public ICommand CommandCellUpdateDifferent => _cmdCellUpdateDifferent ??= CompareAction(
            () => new CmdActionCellUpdate { UpdateMode = CompareUpdate.Different },
            (context, scope, side) => CmdActionCellUpdate.CanExecute(context, scope, side, CompareUpdate.Different));

        public ICommand CommandCellUpdateMissing => _cmdCellUpdateMissing ??= CompareAction(
            () => new CmdActionCellUpdate { UpdateMode = CompareUpdate.Missing },
            (context, scope, side) => CmdActionCellUpdate.CanExecute(context, scope, side, CompareUpdate.Missing));

        public ICommand CommandCellDeleteDifferent => _cmdCellDeleteDifferent ??= CompareAction(
            () => new CmdActionCellDelete(), (context, scope, side) => CmdActionCellDelete.CanExecute(context, scope, side));

        #endregion

        #region Application commands

        public ICommand CommandActionDataProfilesEdit => _cmdDataProfilesEdit ??= new RelayCommand(objParam =>
        {
            // The editor receives the current profiles and a callback; on save, the callback
            // reloads the service's profiles and then refreshes the copy-format list.
            var parameters = new DataProfileEditParams(ResourceService.DataProfiles, profiles =>
            {
                ResourceService.DataProfiles.Load(profiles.ToList());
                RefreshClipboardProfiles();
            });
            ViewManager.ShowViewInline<WindowEditDataProfileModel>(this, model => model.Parameters = parameters);
        });

        public ICommand CommandActionOptions => _cmdOptions ??= new RelayCommand(objParam => Options_Show());

        /// <summary>
        /// This and the next three commands only send their message through the application
        /// mediator.
        /// </summary>
        public ICommand CommandActionAbout => _cmdAbout ??= new RelayCommand(
            objParam => ApplicationInstance.Current.Mediator.SendOne(this, new MsgShowAbout()));

        public ICommand CommandCheckNetwork => _cmdCheckNetwork ??= new RelayCommand(
            objParam => ApplicationInstance.Current.Mediator.SendOne(this, new MsgShowCheckNetwork(true)));

        public ICommand CommandCheckVersion => _cmdCheckVersion ??= new RelayCommand(
            objParam => ApplicationInstance.Current.Mediator.SendOne(this, new MsgShowCheckVersion()));

        public ICommand CommandActionManageLicenses => _cmdManageLicenses ??= new RelayCommand(
            objParam => ApplicationInstance.Current.Mediator.SendOne(this, new MsgShowManageLicenses()));

        #endregion
    }
}
