/*
 * Code-behind for the main comparison window. It routes menu and keyboard commands to command
 * objects on its WindowMainModel data context, saves and restores the window position through that
 * model's view settings, and drives the document tabs. Command bindings exist only once a data
 * context is set: Window_DataContextChanged rebuilds them through UpdateCommandBindings each time
 * the context changes. On the tab strip, a middle click closes a tab, a selection change moves
 * focus to the page content, and tabs are reordered by drag and drop, with _draggingTab and mouse
 * capture on tabMain shared between the MouseMove, QueryContinueDrag and Drop handlers. The
 * recent-file, recent-location and copy-other submenus are rebuilt every time they open, and
 * closing asks the view model to confirm before Window_Closed saves the position and detaches the
 * handlers.
 */
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Document.Constant;
using DataCompare.WPFGUI.Commands;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Control;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Shared.Converters;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.WPFGUI.ViewWindow.TableEditor.Constant;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.WPFGUI.Controls;
using WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Helper;
using WelmeLio.Core.WPFGUI.Enhancements.MarkupExtensions;
using WelmeLio.Core.WPFGUI.Extensions;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace DataCompare.WPFGUI.WindowView.Main
{
    /// <summary>
    /// Interaction logic for the main window of the application.
    /// </summary>
    public partial class WindowMain : ThemeWindow, IViewModelContainer, IBannerWindow
    {
        #region Fields

        /// <summary>
        /// Set while a tab drag is in progress so that further MouseMove events cannot start a
        /// second DoDragDrop. It is cleared on drop, when the button is released and when
        /// DoDragDrop throws.
        /// </summary>
        private bool _draggingTab;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WindowMain()
        {
            // InitializeComponent must run first, because the named elements from the XAML, such
            // as popupMessageHistory used below, are only assigned there.
            InitializeComponent();

            // Each handler attached here is detached again in Window_Closed, so the two lists must
            // be kept in step when a handler is added or removed.
            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;
            this.Closed += Window_Closed;

            this.PreviewMouseDoubleClick += Window_PreviewMouseDoubleClick;
            // This is the only path that calls UpdateCommandBindings, so none of the view-model
            // command bindings exist until a data context has been assigned.
            this.DataContextChanged += Window_DataContextChanged;

            // WPF calls this callback to get candidate positions when the popup's placement is
            // Custom; the lambda just forwards its three arguments to
            // GetPopupPlacementMessageHistory.
            this.popupMessageHistory.CustomPopupPlacementCallback = (popupSize, targetSize, offset) => GetPopupPlacementMessageHistory(popupSize, targetSize, offset);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The view model.
        /// </summary>
        public WindowMainModel ViewModel
        {
            // The hard cast returns null for a null DataContext, which is why callers test
            // ViewModel against null, but it throws InvalidCastException if the DataContext is any
            // other type.
            get { return (WindowMainModel)DataContext; }
        }

        /// <summary>
        /// The view model IPage interface (IViewModelContainer).
        /// </summary>
        public BaseViewModel LocalViewModel
        {
            // Unlike ViewModel, the 'as' cast yields null instead of throwing when the DataContext
            // is not a WindowMainModel.
            get { return DataContext as WindowMainModel; }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Updates the command bindings after the view model has changed.
        /// </summary>
        private void UpdateCommandBindings()
        {
            // Remove any existing bindings.
            CommandBindings.Clear();
            // With no view model the window is left with no command bindings, so routed commands
            // reaching this window find no handler here.
            if (ViewModel == null)
                return;

            // Each MapTo pairs a routed command with a view-model command, often with a fixed
            // parameter, so several menu entries can share one command: the three close-all
            // variants pass "A", "E" or "S", lock and unlock pass true or false, and paste passes
            // a CellPlacement. The panel commands use lambdas instead, so CompareCurrent and its
            // current panel are looked up again at every execute and can-execute query. This keeps
            // them following the active comparison rather than whatever was active when the
            // bindings were built. Exit is bound directly to ActionExit.
            CommandBindings.AddRange(new CommandBinding[]
            {
                DirectCommands.OpenRecentLocation.MapTo(ViewModel.CommandOpenRecentLocation),
                DirectCommands.OpenRecentFile.MapTo(ViewModel.CommandOpenRecentFile),

                NavigationExCommands.MessageBarClose.MapTo(ViewModel.CommandMessageBarClose),

                NavigationExCommands.NavigateShowLocations.MapTo(ViewModel.CommandShowNavigationPanel),
                NavigationExCommands.DetailShowDocumentProperties.MapTo(ViewModel.CommandShowDocumentProperties),
                NavigationExCommands.DetailCloseCurrent.MapTo(ViewModel.CommandDetailCloseCurrent),

                ApplicationExCommands.LocationOpen.MapTo(ViewModel.CommandLocationOpen),

                // Panel commands.
                NavigationExCommands.ActivityShowSearch.MapTo(ViewModel.CommandShowActivityPanel, ActivityPanelType.Search),
                NavigationExCommands.ActivityShowReplace.MapTo(ViewModel.CommandShowActivityPanel, ActivityPanelType.Replace),
                NavigationExCommands.ActivityShowSort.MapTo(ViewModel.CommandShowActivityPanel, ActivityPanelType.Sort),
                NavigationExCommands.ActivityCloseCurrent.MapTo(ViewModel.CommandActivityCloseCurrent),

                PanelCommands.PanelMoveFirst.MapTo(
                    (sender, args) => CommandMap.Exceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMoveFirst),
                    (sender, args) => CommandMap.CanExceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMoveFirst)),
                PanelCommands.PanelMovePrevious.MapTo(
                    (sender, args) => CommandMap.Exceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMovePrevious),
                    (sender, args) => CommandMap.CanExceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMovePrevious)),
                PanelCommands.PanelMoveNext.MapTo(
                    (sender, args) => CommandMap.Exceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMoveNext),
                    (sender, args) => CommandMap.CanExceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMoveNext)),
                PanelCommands.PanelMoveLast.MapTo(
                    (sender, args) => CommandMap.Exceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMoveLast),
                    (sender, args) => CommandMap.CanExceute(sender, args, ViewModel.CompareCurrent?.PanelCurrentNavigable?.CommandMoveLast)),
                PanelCommands.PanelUpdateAll.MapTo(
                    (sender, args) => CommandMap.Exceute(sender, args, ViewModel.CompareCurrent?.PanelCurrent?.CommandUpdateAll),
                    (sender, args) => CommandMap.CanExceute(sender, args, ViewModel.CompareCurrent?.PanelCurrent?.CommandUpdateAll)),
                PanelCommands.PanelRefresh.MapTo(
                    (sender, args) => CommandMap.Exceute(sender, args, ViewModel.CompareCurrent?.PanelCurrent?.CommandRefresh),
                    (sender, args) => CommandMap.CanExceute(sender, args, ViewModel.CompareCurrent?.PanelCurrent?.CommandRefresh)),

                // Document commands.
                DocumentCommands.CompareNew.MapTo(ViewModel.CommandCompareNew),
                DocumentCommands.CompareOpen.MapTo(ViewModel.CommandCompareOpen),
                DocumentCommands.CompareClose.MapTo(ViewModel.CommandCompareClose),
                DocumentCommands.CompareSaveAll.MapTo(ViewModel.CommandCompareSaveAll),
                DocumentCommands.CompareCloseAll.MapTo(ViewModel.CommandCompareCloseAll, "A"),
                DocumentCommands.CompareCloseAllExclusive.MapTo(ViewModel.CommandCompareCloseAll, "E"),
                DocumentCommands.CompareCloseAllSaved.MapTo(ViewModel.CommandCompareCloseAll, "S"),

                DocumentCommands.DocumentNewClipboard.MapTo(ViewModel.CommandDocumentNewClipboard),
                DocumentCommands.DocumentNewImport.MapTo(ViewModel.CommandDocumentNewImport),
                DocumentCommands.DocumentImportClipboard.MapTo(ViewModel.CommandDocumentImportClipboard),

                DocumentCommands.DocumentOpen.MapTo(ViewModel.CommandDocumentOpen),
                DocumentCommands.DocumentClose.MapTo(ViewModel.CommandDocumentClose),
                DocumentCommands.DocumentSendLeft.MapTo(ViewModel.CommandDocumentSendLeft),
                DocumentCommands.DocumentSendRight.MapTo(ViewModel.CommandDocumentSendRight),
                DocumentCommands.DocumentSave.MapTo(ViewModel.CommandDocumentSave),
                DocumentCommands.DocumentSaveAs.MapTo(ViewModel.CommandDocumentSaveAs),
                DocumentCommands.DocumentReload.MapTo(ViewModel.CommandDocumentReload),
                DocumentCommands.DocumentRefresh.MapTo(ViewModel.CommandDocumentRefresh),
                DocumentCommands.DocumentLock.MapTo(ViewModel.CommandDocumentLock, true),
                DocumentCommands.DocumentUnlock.MapTo(ViewModel.CommandDocumentLock, false),
                DocumentCommands.DocumentCopyName.MapTo(ViewModel.CommandDocumentCopyPath, PathPart.Name),
                DocumentCommands.DocumentCopyPath.MapTo(ViewModel.CommandDocumentCopyPath, PathPart.Path),
                DocumentCommands.DocumentCopyFilePath.MapTo(ViewModel.CommandDocumentCopyPath, PathPart.Full),

                // Copying commands.
                ApplicationCommands.Cut.MapTo(ViewModel.CommandCut),
                ApplicationCommands.Copy.MapTo(ViewModel.CommandCopy),
                GridViewCommands.CopyHTML.MapTo(ViewModel.CommandCopyHTML, false),
                GridViewCommands.CopyHTMLAll.MapTo(ViewModel.CommandCopyHTML, true),
                GridViewCommands.CopyMarkdown.MapTo(ViewModel.CommandCopyMarkdown, false),
                GridViewCommands.CopyMarkdownAll.MapTo(ViewModel.CommandCopyMarkdown, true),

                GridViewCommands.CopyColumnNames.MapTo(ViewModel.CommandCopyColumnNames),
                GridViewCommands.CopyColumnNamesAll.MapTo(ViewModel.CommandCopyColumnNames, true),
                GridViewCommands.CopyColumnNameList.MapTo(ViewModel.CommandCopyColumnNameList),
                GridViewCommands.CopyColumnNameListAll.MapTo(ViewModel.CommandCopyColumnNameList, true),

                DirectCommands.CopyOther.MapTo(ViewModel.CommandCopyOther),

                // Paste inserting commands.
                ApplicationCommands.Paste.MapTo(ViewModel.CommandPaste, CellPlacement.Replace),
                GridViewCommands.PasteInsert.MapTo(ViewModel.CommandPaste, CellPlacement.Insert),
                GridViewCommands.PasteAppend.MapTo(ViewModel.CommandPaste, CellPlacement.Append),
                GridViewCommands.PasteTransparent.MapTo(ViewModel.CommandPaste, CellPlacement.Transparent),
                ApplicationCommands.Delete.MapTo(ViewModel.CommandDelete),

                // Size commands.
                GridViewCommands.AutoSizeColumnWidth.MapTo(ViewModel.CommandAutoSizeColumnWidth),
                GridViewCommands.AutoSizeRowHeightSingle.MapTo(ViewModel.CommandSetLineHeightMode, LineSizeMode.Single),
                GridViewCommands.AutoSizeRowHeightMulti.MapTo(ViewModel.CommandSetLineHeightMode, LineSizeMode.Multi),
                GridViewCommands.AutoSizeRowHeightWrap.MapTo(ViewModel.CommandSetLineHeightMode, LineSizeMode.Wrap),
                GridViewCommands.ZoomIn.MapTo(ViewModel.CommandZoom, ZoomDirection.In),
                GridViewCommands.ZoomOut.MapTo(ViewModel.CommandZoom, ZoomDirection.Out),
                GridViewCommands.ZoomReset.MapTo(ViewModel.CommandZoom, ZoomDirection.Reset),

                // Selection commands.
                GridViewCommands.SelectRow.MapTo(ViewModel.CommandSelect, SelectionScope.Row),
                GridViewCommands.SelectColumn.MapTo(ViewModel.CommandSelect, SelectionScope.Column),
                GridViewCommands.SelectCells.MapTo(ViewModel.CommandSelect, SelectionScope.Cell),
                GridViewCommands.SelectAll.MapTo(ViewModel.CommandSelect, SelectionScope.All),
                GridViewCommands.SelectNone.MapTo(ViewModel.CommandSelect, SelectionScope.None),
                ApplicationCommands.Undo.MapTo(ViewModel.CommandUndo),
                ApplicationCommands.Redo.MapTo(ViewModel.CommandRedo),

                // Column modifying commands.
                ColumnCommands.ColumnRename.MapTo(ViewModel.CommandColumnRename),
                ColumnCommands.ColumnsDelete.MapTo(ViewModel.CommandColumnsDelete),

                // Row modifying commands.
                RowCommands.RowSortAscending.MapTo(ViewModel.CommandRowsSort, SortDirection.Ascending),
                RowCommands.RowSortDescending.MapTo(ViewModel.CommandRowsSort, SortDirection.Descending),
                RowCommands.RowSortClear.MapTo(ViewModel.CommandRowsSortClear),
                RowCommands.RowsDelete.MapTo(ViewModel.CommandRowsDelete),
                RowCommands.RowsDeleteEmpty.MapTo(ViewModel.CommandRowsDeleteEmpty),
                RowCommands.RowsDeleteDuplicate.MapTo(ViewModel.CommandRowsDeleteDuplicate),

                // Misc cell commands.
                CellCommands.CellsEditOverwrite.MapTo(ViewModel.CommandCellsEdit, true),
                CellCommands.CellsEditAppend.MapTo(ViewModel.CommandCellsEdit, false),
                CellCommands.CellsClear.MapTo(ViewModel.CommandCellsClear, SelectionScope.Cell),

                // Column comparison commands.
                DocumentCommands.ClearCompare.MapTo(ViewModel.CommandClearCompare, NavigationType.First),

                CompareNavigationCommands.GotoColumnFirst.MapTo(ViewModel.CommandNavigateColumn, NavigationType.First),
                CompareNavigationCommands.GotoColumnPrevious.MapTo(ViewModel.CommandNavigateColumn, NavigationType.Previous),
                CompareNavigationCommands.GotoColumnNext.MapTo(ViewModel.CommandNavigateColumn, NavigationType.Next),
                CompareNavigationCommands.GotoColumnLast.MapTo(ViewModel.CommandNavigateColumn, NavigationType.Last),
                CompareNavigationCommands.ShowGotoColumnPanel.MapTo(ViewModel.CommandShowColumnPanel),

                // Row comparison commands.
                CompareNavigationCommands.GotoRowFirst.MapTo(ViewModel.CommandNavigateRow, NavigationType.First),
                CompareNavigationCommands.GotoRowPrevious.MapTo(ViewModel.CommandNavigateRow, NavigationType.Previous),
                CompareNavigationCommands.GotoRowNext.MapTo(ViewModel.CommandNavigateRow, NavigationType.Next),
                CompareNavigationCommands.GotoRowLast.MapTo(ViewModel.CommandNavigateRow, NavigationType.Last),
                CompareNavigationCommands.ShowGotoRowPanel.MapTo(ViewModel.CommandShowRowPanel),

                // Cell comparison commands.
                CompareNavigationCommands.GotoCellFirst.MapTo(ViewModel.CommandNavigateCell, NavigationType.First),
                CompareNavigationCommands.GotoCellAbove.MapTo(ViewModel.CommandNavigateCell, NavigationType.Above),
                CompareNavigationCommands.GotoCellPrevious.MapTo(ViewModel.CommandNavigateCell, NavigationType.Previous),
                CompareNavigationCommands.GotoCellNext.MapTo(ViewModel.CommandNavigateCell, NavigationType.Next),
                CompareNavigationCommands.GotoCellBelow.MapTo(ViewModel.CommandNavigateCell, NavigationType.Below),
                CompareNavigationCommands.GotoCellLast.MapTo(ViewModel.CommandNavigateCell, NavigationType.Last),
                CompareNavigationCommands.ShowGotoCellPanel.MapTo(ViewModel.CommandShowCellPanel),

                // Comparison editing commands.
                CompareEditCommands.ColumnAddExtraEmpty.MapTo(ViewModel.CommandColumnAddMissingEmpty),
                CompareEditCommands.ColumnAddExtraFull.MapTo(ViewModel.CommandColumnAddMissingFull),
                CompareEditCommands.ColumnDeleteExtra.MapTo(ViewModel.CommandColumnDeleteExtra),

                CompareEditCommands.RowAddMissingEmpty.MapTo(ViewModel.CommandRowAddMissingEmpty),
                CompareEditCommands.RowAddMissingKey.MapTo(ViewModel.CommandRowAddMissingKey),
                CompareEditCommands.RowAddMissingFull.MapTo(ViewModel.CommandRowAddMissingFull),
                CompareEditCommands.RowDeleteExtra.MapTo(ViewModel.CommandRowDeleteExtra),

                CompareEditCommands.CellUpdateDifferent.MapTo(ViewModel.CommandCellUpdateDifferent),
                CompareEditCommands.CellAddMissing.MapTo(ViewModel.CommandCellUpdateMissing),
                CompareEditCommands.CellDeleteDifferent.MapTo(ViewModel.CommandCellDeleteDifferent),

                // Action commands.
                NavigationExCommands.DataProfilesEdit.MapTo(ViewModel.CommandActionDataProfilesEdit),
                CoreCommands.Options.MapTo(ViewModel.CommandActionOptions),
                CoreCommands.About.MapTo(ViewModel.CommandActionAbout),
                CoreCommands.CheckNetwork.MapTo(ViewModel.CommandCheckNetwork),
                CoreCommands.CheckVersion.MapTo(ViewModel.CommandCheckVersion),
                CoreCommands.ManageLicenses.MapTo(ViewModel.CommandActionManageLicenses),

                new CommandBinding(CoreCommands.Exit, ActionExit),
            });
        }

        /// <summary>
        /// Exits the application.
        /// </summary>
        private void ActionExit(object sender, ExecutedRoutedEventArgs e)
        {
            // Close raises Closing, so an exit chosen from the menu still goes through
            // ConfirmClose and can be cancelled there.
            Close();
        }

        #endregion

        #region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Resize the window to the demo size on Ctrl + Double Click.
        /// </summary>
        private void Window_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The bitwise test only requires Control to be among the pressed modifiers, so
            // Ctrl+Shift+double-click also matches.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // The size is passed as 1000 by 800. Because this is a preview event and e.Handled
                // is not set, the double click still reaches the element under the pointer
                // afterwards.
                WindowHelper.SetToDemoSize(this, 1000, 800);
            }
        }

        /// <summary>
        /// Window is closing. Cancel windows close if necessary.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Setting Cancel to true when ConfirmClose returns false stops the close, so
            // Window_Closed and its position save run only after the view model has agreed.
            e.Cancel = !ViewModel.ConfirmClose();
        }

        /// <summary>
        /// Window has been closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Persist the main window position and size.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

            // Remove any existing bindings.
            CommandBindings.Clear();
            // The handlers from the constructor are removed here. The popup placement callback
            // assigned there is left in place.
            Loaded -= Window_Loaded;
            PreviewMouseDoubleClick -= Window_PreviewMouseDoubleClick;
            Closing -= Window_Closing;
            Closed -= Window_Closed;
            DataContextChanged -= Window_DataContextChanged;
        }

        /// <summary>
        /// View model for the current document page has changed. Need to update the command binding.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Get any previous saved window positions.
            if (ViewModel != null)
                new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 1600, 1000);

            // This runs even when the new context is null, and in that case UpdateCommandBindings
            // only clears the old bindings. The position restored just above uses the same
            // "Position" settings path that Window_Closed writes, so the saved and restored values
            // match.
            UpdateCommandBindings();
        }

        private void TabControl_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // All mouse-down handling is delegated, so a middle press closes the tab under the
            // pointer and any other button selects it.
            TabControlCloseOnMiddleMouse(sender, e);
        }

        /// <summary>
        /// Event handler to set focus to the active tab item when it is activated.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the sender is not a TabControl, the 'as' cast gives null and TabControlFocus
            // returns without doing anything.
            TabControlFocus(sender as TabControl);
        }

        private void TabControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// One handler serves both file drops and tab reordering. File data is delivered first, and
        /// the tab logic below then finds no TabItem in the data and moves nothing.
        /// </summary>
        private void tabcontrol_Drop(object sender, DragEventArgs e)
        {
            // Dropped files go to the handlers up the tree from the drop point (the tab control
            // hands them to the view model, which opens them).
            FileDropRouter.Deliver(e.OriginalSource as DependencyObject, e.Data);

            // -1 means "not found" for both indexes, and a page moves only when both have been
            // resolved to different positions in Pages.
            var indexSource = -1;
            var indexTarget = -1;

            // The dragged TabItem is the data object passed to DoDragDrop in tabitem_MouseMove;
            // GetData returns null for drags that carry no TabItem, such as a file drop.
            var tabItem = (TabItem)e.Data.GetData(typeof(TabItem));
            if (tabItem != null)
            {
                var model = tabItem?.DataContext as IPage;
                if (model != null)
                {
                    // The source index comes from the page model bound to the tab, not from the
                    // tab's position in the visual tree; IndexOf gives -1 when the model is not in
                    // Pages.
                    indexSource = ViewModel.Pages.IndexOf(model);
                }
            }

            if (indexSource > -1 && indexTarget == -1)
            {
                // The target is found by walking up the visual tree from the element under the
                // pointer to the nearest TabItem, and then looking up that tab's page model in
                // Pages.
                var tabItemTarget = (e.OriginalSource as DependencyObject).FindVisualParent<TabItem>();
                if (tabItemTarget != null)
                {
                    var model = tabItemTarget?.DataContext as IPage;
                    if (model != null)
                    {
                        indexTarget = ViewModel.Pages.IndexOf(model);
                    }
                }
            }

            // A drop inside the tab control but not over any tab, for example on the empty part of
            // the strip, sends the tab to the end: with four pages, dragging index 1 there gives
            // target 3.
            if (indexSource > -1 && indexTarget == -1 && (e.OriginalSource as DependencyObject).FindVisualParent<TabControl>() != null)
            {
                indexTarget = ViewModel.Pages.Count - 1;
            }

            // Dropping a tab onto itself gives equal indexes and does nothing.
            if (indexSource > -1 && indexTarget > -1 && indexSource != indexTarget)
            {
                // The index returned by MovePage is used as the new PageIndex, so the moved page
                // becomes the selected one; for example, moving page 0 to target 2 selects
                // whatever index MovePage reports for it.
                indexTarget = ViewModel.Pages.MovePage(indexSource, indexTarget);
                ViewModel.PageIndex = indexTarget;
            }

            // The flag is cleared after every drop, including file drops and drops that moved
            // nothing.
            this._draggingTab = false;
        }

        private void tabcontrol_DragEnter(object sender, DragEventArgs e)
        {
            // Only tab drags are given the Move effect here; for any other data, Effects is not
            // touched by this handler.
            if (e.Data.GetDataPresent(typeof(TabItem)))
                e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// WPF raises this event on the drag source repeatedly while DoDragDrop is running, which
        /// lets the handler notice when the left button has been released.
        /// </summary>
        private void tabitem_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Releasing the left button ends the drag with a drop. This clears the flag and
            // releases the capture taken in tabitem_MouseMove.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                e.Action = DragAction.Drop;
                this._draggingTab = false;
                this.tabMain.ReleaseMouseCapture();
            }
        }

        private void tabitem_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._draggingTab)
                return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var tabItem = sender as TabItem;

                try
                {
                    this._draggingTab = true;
                    // Capture is taken on tabMain rather than on the tab item, and it is released
                    // either in tabitem_QueryContinueDrag or in the catch block below.
                    this.tabMain.CaptureMouse();

                    // DoDragDrop blocks until the drag ends. The TabItem is passed as both the
                    // source and the data, which is what tabcontrol_Drop reads back with
                    // GetData(typeof(TabItem)).
                    DragDrop.DoDragDrop(tabItem, tabItem, DragDropEffects.Move);
                }
                catch (System.Exception)
                {
                    this._draggingTab = false;
                    this.tabMain.ReleaseMouseCapture();
                }
            }
        }

        /// <summary>
        /// Event handler to update recently used file list.
        /// </summary>
        private void RecentFiles_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            // With no view model the submenu is left exactly as it was, including any items from
            // the previous opening.
            if (ViewModel == null)
                return;

            if (sender is MenuItem menu)
            {
                // The settings service is located again on each opening, so pinned entries changed
                // elsewhere show up the next time the menu is opened.
                var settings = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

                var fileCollectionPinned = new MRUFileCollection();
                // The menu is cleared and rebuilt from scratch each time, so its items always
                // reflect the current pinned and recent lists.
                menu.Items.Clear();

                // Pinned documents are read from user settings under "PinnedListDocument" and come
                // first with a pin icon. An entry that is also in the recent list appears twice,
                // because nothing removes duplicates.
                General.FileListRead(settings.UserSettings, "PinnedListDocument", fileCollectionPinned);
                foreach (var entry in fileCollectionPinned)
                {
                    menu.Items.Add(new MenuItem()
                    {
                        Header = new TextBlock() { Text = entry.DisplayName },
                        Command = DirectCommands.OpenRecentFile,
                        CommandParameter = entry.FileName,
                        Icon = IconDrawingImage.FetchIcon("pin-small")
                    });
                }

                // A separator is added only when both lists have entries: with two pinned files
                // and no recent ones, the menu shows just the two pinned items.
                if (fileCollectionPinned.Count > 0 && ViewModel.DocumentMRUFiles.Count > 0)
                {
                    menu.Items.Add(new Separator());
                }

                // Each recent entry's icon is chosen from its display name by
                // FileNameToImageConverter, and its tooltip shows the full file name. Its
                // CommandParameter is that file name, which DirectCommands.OpenRecentFile carries
                // to CommandOpenRecentFile through the binding made in UpdateCommandBindings.
                foreach (var entry in ViewModel.DocumentMRUFiles)
                {
                    menu.Items.Add(new MenuItem()
                    {
                        Header = new TextBlock() { Text = entry.DisplayName },
                        Command = DirectCommands.OpenRecentFile,
                        CommandParameter = entry.FileName,
                        Icon = IconDrawingImage.FetchIcon(FileNameToImageConverter.GetImageName(entry.DisplayName)),
                        ToolTip = new ToolTip()
                        {
                            Content = $"Open '{entry.FileName}'"
                        }
                    });
                }

                // The disabled "None" item appears only when there are neither pinned nor recent
                // files, so the submenu is never empty.
                if (menu.Items.Count == 0)
                {
                    menu.Items.Add(new MenuItem() { Header = "None", IsEnabled = false });
                }
            }
        }

        /// <summary>
        /// Event handler to update recently used location list.
        /// </summary>
        private void RecentLocations_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            if (sender is MenuItem menu)
            {
                var settings = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();

                var fileCollectionPinned = new MRUFileCollection();
                menu.Items.Clear();

                // Pinned locations use the "PinnedListLocation" key and go through
                // OpenRecentLocation. Otherwise this method mirrors RecentFiles_OnSubmenuOpened,
                // except that every recent location gets the same folder icon.
                General.FileListRead(settings.UserSettings, "PinnedListLocation", fileCollectionPinned);
                foreach (var entry in fileCollectionPinned)
                {
                    menu.Items.Add(new MenuItem()
                    {
                        Header = new TextBlock() { Text = entry.DisplayName },
                        Command = DirectCommands.OpenRecentLocation,
                        CommandParameter = entry.FileName,
                        Icon = IconDrawingImage.FetchIcon("pin-small")
                    });
                }

                // As in the file menu, the separator appears only when both the pinned and the
                // recent location lists are non-empty.
                if (fileCollectionPinned.Count > 0 && ViewModel.DocumentMRULocations.Count > 0)
                {
                    menu.Items.Add(new Separator());
                }

                foreach (var entry in ViewModel.DocumentMRULocations)
                {
                    menu.Items.Add(new MenuItem()
                    {
                        Header = new TextBlock() { Text = entry.DisplayName },
                        Command = DirectCommands.OpenRecentLocation,
                        CommandParameter = entry.FileName,
                        Icon = IconDrawingImage.FetchIcon("folder-open-filled_2-small"),
                        ToolTip = new ToolTip()
                        {
                            Content = $"Open '{entry.FileName}'"
                        }
                    });
                }

                // The disabled "None" item appears only when there are no pinned and no recent
                // locations.
                if (menu.Items.Count == 0)
                {
                    menu.Items.Add(new MenuItem() { Header = "None", IsEnabled = false });
                }
            }
        }


        /// <summary>
        /// Event handler to update copy other list.
        /// </summary>
        private void CopyOther_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            if (sender is MenuItem menu)
            {
                // The profile count is passed as a nullable value, and profiles are appended only
                // when the helper returns true, after whatever items the helper leaves in the
                // menu.
                if (DataCompare.WPFGUI.WindowView.Main.Helper.SharedMainMenu.TrimToLastSeparator(menu, ViewModel.ClipboardViewProfiles?.Count))
                {
                    // Each item passes its whole profile object as the CommandParameter, which
                    // DirectCommands.CopyOther forwards to CommandCopyOther.
                    foreach (var dataProfile in ViewModel.ClipboardViewProfiles)
                    {
                        menu.Items.Add(new MenuItem()
                        {
                            Header = new TextBlock() { Text = dataProfile.DisplayNameClipboard },
                            Command = DirectCommands.CopyOther,
                            CommandParameter = dataProfile
                        });
                    }
                }
            }
        }

        #endregion

        #region Tool

        /// <summary>
        /// Focus the active tab.
        /// </summary>
        protected void TabControlFocus(TabControl tabControl)
        {
            // A null tab control, which includes a sender that was not a TabControl, is ignored.
            if (tabControl == null)
                return;

            // Update the active tab.
            var model = tabControl.SelectedItem;

            // Get the selected tab contents and set focus.
            var pageControl = tabControl.FindVisualChildren<UserControl>(child =>
            {
                // The page control is matched by DataContext; because both sides are typed as
                // object, == compares references, so only the control bound to that exact page
                // model matches, and the first match is used.
                var frameworkElement = child as FrameworkElement;
                return frameworkElement?.DataContext == model;
            }).FirstOrDefault();

            if (pageControl != null)
            {
                // Focus is queued at Loaded priority rather than set at once. It therefore runs
                // after the higher-priority layout and render work that the selection change
                // triggers, when the newly shown page content can be focused.
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    pageControl.Focus();
                }));
            }
        }

        /// <summary>
        /// Tab item has been clicked - close the tab on a middle click, otherwise select it.
        /// </summary>
        protected void TabControlCloseOnMiddleMouse(object sender, MouseButtonEventArgs e)
        {
            // Find the parent tab.
            var tabItem = (sender as FrameworkElement).FindVisualParent<TabItem>();
            // Clicks that are not inside a tab item are ignored. A middle click closes only pages
            // that are IPageCompare: DocumentClose is executed with the tab item as its target, so
            // it routes up to this window's bindings and reaches CommandDocumentClose with the
            // page as its parameter.
            if (tabItem != null)
            {
                // Test which button has been pressed.
                if (e.ChangedButton == MouseButton.Middle)
                {
                    // Close the tab.
                    if (tabItem.DataContext is IPageCompare document)
                        DocumentCommands.DocumentClose.Execute(document, tabItem);
                }
                else
                {
                    // Save which tab has been selected.
                    tabItem.IsSelected = true;
                }
            }
        }

        private void buttomMessageHistory_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when there is no view model or no current comparison.
            ViewModel?.CompareCurrent?.ShowMessageHistoryPopup(true);
        }

        /// <summary>
        /// Get best fitting popup placement for comparison message history.
        /// </summary>
        protected CustomPopupPlacement[] GetPopupPlacementMessageHistory(Size popupSize, Size targetSize, Point offset)
        {
            // The points are relative to the top-left corner of the target. For a 300 by 40 target
            // and a 200 by 150 popup they are (10,-160) upper-left, (10,50) lower-left, (90,-160)
            // upper-right and (90,50) lower-right. That gives a 10-unit gap from the target on
            // each side.
            var placementLowerRight = new CustomPopupPlacement()
            {
                Point = new Point(targetSize.Width - popupSize.Width - 10, targetSize.Height + 10),
                PrimaryAxis = PopupPrimaryAxis.Vertical
            };
            var placementUpperRight = new CustomPopupPlacement()
            {
                Point = new Point(targetSize.Width - popupSize.Width - 10, -popupSize.Height - 10),
                PrimaryAxis = PopupPrimaryAxis.Horizontal
            };
            var placementLowerLeft = new CustomPopupPlacement()
            {
                Point = new Point(10, targetSize.Height + 10),
                PrimaryAxis = PopupPrimaryAxis.Vertical
            };
            var placementUpperLeft = new CustomPopupPlacement()
            {
                Point = new Point(10, -popupSize.Height - 10),
                PrimaryAxis = PopupPrimaryAxis.Horizontal
            };

            // WPF tries these placements in array order and moves on to the next one when the
            // popup would be cut off by the screen edge, so the upper-left position is preferred.
            // PrimaryAxis sets the direction in which the popup is shifted when it is obscured.
            return new CustomPopupPlacement[]
            {
                placementUpperLeft,
                placementLowerLeft,
                placementUpperRight,
                placementLowerRight
            };
        }

        #endregion
    }
}
