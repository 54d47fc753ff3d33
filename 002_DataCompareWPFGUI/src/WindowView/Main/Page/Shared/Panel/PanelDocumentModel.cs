/*
 * Holds one side of a compare page: a DataDocument, the grid source now shown, and the cell
 * selection, and runs file loads and saves through the page's Processor. The source shown,
 * _gridCurrent, is the document's own GridViewModel, a GridViewModelCompare for one comparison
 * side, or a GridSnapshotModel over the document's rows. Closing a compare or a snapshot returns
 * to _gridModel and refreshes its layout. Loads and saves run as tracked exchanges whose
 * completion is queued on the WPF dispatcher, and SetExchange keeps the page's exchange start and
 * complete calls in pairs. HoldNotify and ReleaseNotify defer RefreshGridLayout while the hold
 * count is above zero.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.ExchangeEdit.Macro;
using DataApp.Shared.Engine.FormatList.Helper;
using DataCompare.Engine.Actions.AsyncExchange;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Document.Constant;
using DataCompare.Engine.Document.DocumentView;
using DataCompare.Engine.Document.Interface;
using DataCompare.Engine.Helper;
using DataCompare.WPFGUI.Helper;
using DataCompare.WPFGUI.Messages;
using DataCompare.WPFGUI.Messages.Constant;
using DataCompare.WPFGUI.WindowView.Main.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Constant;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Shared;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Sync;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel
{
    /// <summary>
    /// One side of a compare page: the document, the grid showing it (its own rows, one side of a
    /// comparison, or a snapshot of its rows), the selection, and loading and saving the file.
    /// </summary>
    public class PanelDocumentModel : PanelBaseModel, IDocumentPanelData
    {
        /// <summary>
        /// Row limit passed to a snapshot, together with the top visible row.
        /// </summary>
        private const int SNAPSHOT_ROWS = 1000;

        private readonly DocumentViewMain _documentView;
        /// <summary>
        /// The document's own grid source. It lasts as long as the panel and is never reassigned,
        /// while _gridCurrent may point at a compare or snapshot source instead.
        /// </summary>
        private readonly GridViewModel _gridModel = new GridViewModel();
        /// <summary>
        /// The source now presented. Row and column counts, effect collections, frozen rows and the
        /// attached views are all read through it.
        /// </summary>
        private TextGridModelSimple _gridCurrent;
        private DataDocument _dataDocument;
        private CellSelection _selection = new CellSelection();
        private BlockPanelType _blockPanel;
        private bool _readOnly;
        /// <summary>
        /// Only stored here and published through FrozenColumn; ColumnsFreeze redraws the current
        /// source so that it is read again.
        /// </summary>
        private int? _frozenColumn;
        /// <summary>
        /// _holdNotify counts nested HoldNotify calls, and _notifyPending records a
        /// RefreshGridLayout asked for while the count was above zero.
        /// </summary>
        private int _holdNotify;
        private bool _notifyPending;
        /// <summary>
        /// Tracker of this panel's running load or save. A non-null value makes IsProcessing true
        /// when it is active and stops Document_Save and Document_SaveAs from starting another.
        /// </summary>
        private ITracker _taskExchange;

        public PanelDocumentModel(IPageCompare documentPage, DocumentViewMain documentView)
            : base(documentPage)
        {
            _documentView = documentView;
            // The grid model gets this panel as its GridView before any document or data source is
            // set.
            _gridModel.GridView = this;
            _gridCurrent = _gridModel;

            // With no document view, the panel starts with no document and its title reads New
            // Document.
            if (documentView != null)
                DataDocument = documentView.Document;
        }

        protected override void DisposeObject()
        {
            // The running exchange is cancelled, then SetExchange(null) gives the page the
            // complete call that matches its start.
            _taskExchange?.Cancel();
            SetExchange(null);
            _gridModel.ResetView();
            // Assigning null here disposes the current document and sends the Changing and Changed
            // messages before the base class disposes.
            DataDocument = null;
            base.DisposeObject();
        }

        #region Panel

        public override string Title => _dataDocument?.Name ?? "New Document";

        /// <summary>
        /// Falls back to Title when there is no file name, as for a document built from an adapter.
        /// </summary>
        public override string TitleExpanded => string.IsNullOrEmpty(FileName) ? Title : FileName;

        public override string Name => _dataDocument?.Name;

        public override bool DocumentLocked => _dataDocument?.ReadOnly == true;

        public override DocumentPanelType ViewType => DocumentPanelType.Document;

        /// <summary>
        /// The grid source shown: the document, one side of the comparison, or a snapshot.
        /// </summary>
        public TextGridModelSimple GridModel
        {
            get => _gridCurrent;
            private set
            {
                if (!ReferenceEquals(_gridCurrent, value))
                {
                    _gridCurrent = value;
                    RaisePropertyChanged(nameof(GridModel));
                }
            }
        }

        public DataDocument DataDocument
        {
            get => _dataDocument;
            private set
            {
                if (!ReferenceEquals(_dataDocument, value))
                {
                    // Listeners get Changing while the old document is still current, and get
                    // Changed only after the grid, selection, title and read-only state reflect
                    // the new one.
                    SendDocumentChange(ChangeType.Changing);
                    if (_dataDocument != null)
                    {
                        // The grid lets go of the old document's view before that document is
                        // disposed.
                        _gridModel.DataSource = null;
                        _dataDocument.Dispose();
                    }

                    _dataDocument = value;
                    _gridModel.DataSource = _dataDocument?.MainView?.DataView;
                    // The old selection's cells belong to the old document, so a fresh one is made
                    // directly, without a selection message.
                    _selection = new CellSelection();

                    RaisePropertyChanged(nameof(DataDocument));
                    RaisePropertyChanged(nameof(DocumentView));
                    UpdateTitle();
                    UpdateReadOnly();
                    SendDocumentChange(ChangeType.Changed);
                }
            }
        }

        public string FileName => _dataDocument?.FileName;

        public bool ReadOnlyUser
        {
            get => _dataDocument?.ReadOnlyUser == true;
            set
            {
                // With no document nothing changes. The flag lives on the document, so
                // UpdateReadOnly recomputes ReadOnly afterwards.
                if (_dataDocument != null && _dataDocument.ReadOnlyUser != value)
                {
                    _dataDocument.ReadOnlyUser = value;
                    RaisePropertyChanged(nameof(ReadOnlyUser));
                    UpdateReadOnly();
                }
            }
        }

        public BlockPanelType BlockPanel
        {
            get => _blockPanel;
            set
            {
                // IsBlockPanelOpen is derived from BlockPanel, so it is notified along with it.
                if (SetAndNotify(ref _blockPanel, value))
                    RaisePropertyChanged(nameof(IsBlockPanelOpen));
            }
        }

        /// <summary>
        /// The goto popup is open while BlockPanel names a panel; closing it sets None.
        /// </summary>
        public bool IsBlockPanelOpen
        {
            get => _blockPanel != BlockPanelType.None;
            // Setting true does nothing; only closing is handled, by resetting to None.
            set { if (!value) BlockPanel = BlockPanelType.None; }
        }

        public int RowNumberOffset
        {
            get => _gridModel.RowNumberOffset;
            set
            {
                // The offset is stored on _gridModel, but _gridCurrent is the one redrawn, since
                // that is the source on screen.
                if (_gridModel.RowNumberOffset != value)
                {
                    _gridModel.RowNumberOffset = value;
                    RaisePropertyChanged(nameof(RowNumberOffset));
                    _gridCurrent.InvalidateAll();
                }
            }
        }

        /// <summary>
        /// The effect collections come from whichever source is current, so effects added while a
        /// compare or snapshot is shown belong to that source, not to _gridModel.
        /// </summary>
        public PresentEffectCollection GridHeaderEffects => _gridCurrent.GridHeaderEffects;

        public PresentEffectCollection ColumnHeaderEffects => _gridCurrent.ColumnHeaderEffects;

        public PresentEffectCollection RowHeaderEffects => _gridCurrent.RowHeaderEffects;

        public PresentEffectCollection CellEffects => _gridCurrent.CellEffects;

        public void UpdateTitle()
        {
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(TitleExpanded));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(FileName));
            DocumentPage?.UpdateTitle();
        }

        public void UpdateReadOnly()
        {
            // Follows the document's ReadOnly; with no document it is false.
            ReadOnly = _dataDocument?.ReadOnly == true;
            RaisePropertyChanged(nameof(DocumentLocked));
        }

        public void UpdateStatus()
        {
            RaisePropertyChanged(nameof(IsProcessing));
            DocumentPage?.UpdateStatus();
        }

        #endregion

        #region Presenter

        public int RowCount => _gridCurrent.RowCount;

        public int ColumnCount => _gridCurrent.ColumnCount;

        public CellSelection Selection
        {
            get => _selection;
            set
            {
                // A null value becomes an empty selection, so Selection is never null.
                value ??= new CellSelection();
                if (_selection != value)
                {
                    _selection = value;
                    RaisePropertyChanged(nameof(Selection));
                    // Other listeners on this page hear about the change through the page-scoped
                    // mediator.
                    ScopedMediator?.SendAll(DocumentPage, new MsgSelectionChange(ChangeType.Changed));
                }
            }
        }

        public bool ReadOnly
        {
            get => _readOnly;
            set => SetAndNotify(ref _readOnly, value);
        }

        /// <summary>
        /// Busy while this panel's own exchange is active, or while the page reports processing for
        /// any reason.
        /// </summary>
        public bool IsProcessing => _taskExchange?.IsActive() == true || DocumentPage?.IsProcessing == true;

        public IDataView DocumentView => _dataDocument?.MainView;

        public int? TopVisibleRow => GridView?.GetTopRowVisible();

        public int? BottomVisibleRow => GridView?.GetBottomRowVisible();

        public int? FrozenColumn => _frozenColumn;

        public int? FrozenRow => _gridCurrent.GetFrozenRows();

        public bool IsEditorVisible => GridView?.IsEditing == true;

        /// <summary>
        /// The grid control showing this panel now, the one attached last (a tab's content is built
        /// again on each switch); null before it is laid out.
        /// </summary>
        private ITextGridView GridView => _gridCurrent.Views.LastOrDefault();

        /// <summary>
        /// Row, column and all ranges are clipped to the current source. SelectCells takes its
        /// rectangle as given.
        /// </summary>
        public void SelectColumns(int column, int count) => Selection = Clipped(CellSelection.ColumnRange(column, count));

        public void SelectRows(int row, int count) => Selection = Clipped(CellSelection.RowRange(row, count));

        public void SelectCells(CellRect cellRect) => Selection = CellSelection.CellRange(cellRect);

        public void SelectAll(bool select) => Selection = Clipped(CellSelection.AllRange(select));

        /// <summary>
        /// A row, column or all range's open bounds (-1 .. int.MaxValue) are clipped to the rows and
        /// columns shown, as the grid's own selection does, so the compare steps start from it.
        /// </summary>
        private CellSelection Clipped(CellSelection range)
        {
            // The range's own shape flags are kept by the OR. A clipped size above 1 adds Block,
            // exactly 1 adds Single, and anything else adds None.
            var bounds = range.Bounds.ClipToShape(range.Shape, ColumnCount, RowCount);
            return new CellSelection(range.Shape | (bounds.Size > 1 ? CellBlock.Shape.Block : bounds.Size == 1 ? CellBlock.Shape.Single : CellBlock.Shape.None), bounds);
        }

        /// <summary>
        /// Fits the selection to the document after rows or columns went.
        /// </summary>
        public void CheckSelection()
        {
            // With no document view, the selection stays as it is.
            var view = DocumentView?.DataView;
            if (view != null)
                Selection = _selection.CheckSelection(view);
        }

        public void ShowSelection(CellSelection documentLeftSelection)
        {
            // The left document's selection is copied, and the grid scrolls to its top-left cell
            // unless the selection is empty.
            Selection = new CellSelection(documentLeftSelection);
            if (!_selection.IsEmpty())
                GotoCell(_selection.Bounds.TopLeftCell());
        }

        public void ShowColumnEditor()
        {
            GridView?.ShowInlineColumnEditor();
        }

        public void ShowCellEditor(bool overWrite)
        {
            GridView?.ShowInlineCellEditor(overWrite);
        }

        public void HideCellEditor(bool saveValue)
        {
            GridView?.HideInlineEditor(saveValue);
        }

        /// <summary>
        /// Each view setting goes to the last attached grid control. With none, setters return
        /// false and getters return defaults: Single, 0, or true for the row header.
        /// </summary>
        public bool SetRowHeightMode(LineSizeMode lineSizeMode) => GridView?.SetRowHeightMode(lineSizeMode) == true;

        public LineSizeMode GetRowHeightMode() => GridView?.GetRowHeightMode() ?? LineSizeMode.Single;

        /// <summary>
        /// The base size is the page's main grid font size, or the current view's size when the
        /// page has none.
        /// </summary>
        public double GetBaseFontSizePoints() => DocumentPage?.GridMainFontInfo?.Size ?? GetFontSizePoints();

        public bool SetFontSizePoints(double newFontSize) => GridView?.SetFontSizePoints(newFontSize) == true;

        public double GetFontSizePoints() => GridView?.GetFontSizePoints() ?? 0;

        public bool SetFontSize(double newFontSize) => GridView?.SetFontSize(newFontSize) == true;

        public double GetFontSize() => GridView?.GetFontSize() ?? 0;

        public void ColumnsFreeze(int? column)
        {
            _frozenColumn = column;
            RaisePropertyChanged(nameof(FrozenColumn));
            _gridCurrent.InvalidateAll();
        }

        public void RowsFreeze(int? row)
        {
            // The current source reports whether the frozen row changed; only then are FrozenRow
            // notified and the grid refreshed.
            if (_gridCurrent.SetFrozenRow(row))
            {
                RaisePropertyChanged(nameof(FrozenRow));
                _gridCurrent.NotifyRefresh();
            }
        }

        /// <summary>
        /// Keeps the vertical position at the top visible row, or row 0 with no view.
        /// </summary>
        public void GotoColumn(int column) => GotoCell(new Cell(column, TopVisibleRow ?? 0));

        /// <summary>
        /// Keeps the selection's left column. A negative left column, as an open or empty range can
        /// have, becomes 0.
        /// </summary>
        public void GotoRow(int row) => GotoCell(new Cell(Math.Max(_selection.Bounds.LeftColumn, 0), row));

        public void GotoCell(Cell cell) => GridView?.ScrollModelIntoView(cell);

        public bool SetRowHeaderVisible(bool maxWidthPerc) => GridView?.SetRowHeaderVisible(maxWidthPerc) == true;

        public bool GetRowHeaderVisible() => GridView?.GetRowHeaderVisible() ?? true;

        public bool SetMaxColumnWidthPerc(double maxWidthPerc) => GridView?.SetMaxColumnWidthPerc(maxWidthPerc) == true;

        public double GetMaxColumnWidthPerc() => GridView?.GetMaxColumnWidthPerc() ?? 0;

        public bool SetMaxRowHeightPerc(double maxHeightPerc) => GridView?.SetMaxRowHeightPerc(maxHeightPerc) == true;

        public double GetMaxRowHeightPerc() => GridView?.GetMaxRowHeightPerc() ?? 0;

        public void AutoSizeColumns(bool allColumns) => GridView?.AutoSizeVisibleColumns(allColumns);

        public void AutoSizeRows() => GridView?.AutoSizeVisibleRows();

        public void RedrawAll() => _gridCurrent.InvalidateAll();

        #endregion

        #region Iterators

        public ICellIterator CreateCellIterator(CellRect bounds, bool wrap)
        {
            return AtCurrentCell(new CellIterator(bounds) { Wrap = wrap });
        }

        public ICellIterator CreateCellColumnIterator(CellRect bounds, bool wrap)
        {
            return AtCurrentCell(new CellColumnIterator(bounds) { Wrap = wrap });
        }

        public ICellIterator CreateColumnIterator(CellRect bounds, bool wrap)
        {
            return AtCurrentCell(new ColumnIterator(bounds) { Wrap = wrap });
        }

        /// <summary>
        /// Searches step from the selection's top-left cell (a column's heading when columns are
        /// selected), or from the first cell when nothing is selected.
        /// </summary>
        private ICellIterator AtCurrentCell(ICellIterator iterator)
        {
            // For a column selection the position is row -1, the column heading, so the first step
            // lands on that column's cells.
            if (Selection.IsColumns() && !Selection.Bounds.IsEmpty())
                iterator.Position = new Cell(Selection.Bounds.LeftColumn, -1);
            else if (Selection.HasBounds())
                iterator.Position = Selection.Bounds.TopLeftCell();
            else
                iterator.MoveFirst();
            return iterator;
        }

        public ICellIterator CreateCellIterator(CellRect bounds, Cell position, bool wrap)
        {
            var iterator = new CellIterator(bounds) { Wrap = wrap };
            iterator.Position = position;
            return iterator;
        }

        #endregion

        #region Views

        public void OnViewAttached()
        {
            // An attached view makes IsProcessing and the page status be read again.
            UpdateStatus();
        }

        public void OnViewDetaching()
        {
        }

        public void RefreshGridLayout()
        {
            // While held, the refresh is only remembered; ReleaseNotify makes it once the count is
            // back to zero.
            if (_holdNotify > 0)
            {
                _notifyPending = true;
                return;
            }

            // A compare source refreshes its own layout. The other sources are told that rows were
            // added, then refreshed.
            if (_gridCurrent is GridViewModelCompare compareModel)
                compareModel.RefreshLayout();
            else
            {
                _gridCurrent.NotifyAddedRows();
                _gridCurrent.NotifyRefresh();
            }

            // The selection is fitted afterwards, as rows or columns may have gone.
            CheckSelection();
        }

        /// <summary>
        /// Shows one side of the comparison instead of the document's own rows.
        /// </summary>
        public bool ShowCompare(DocumentCompare documentCompare, bool left)
        {
            if (documentCompare == null)
                return false;

            // Each call builds a new compare source wired to this panel. The selection is reset
            // because its cells belonged to the source shown before.
            GridModel = new GridViewModelCompare(documentCompare, left) { GridView = this };
            Selection = new CellSelection();
            return true;
        }

        /// <summary>
        /// Scrolls this comparison side and the other together.
        /// </summary>
        public bool SyncCompare(IDocumentPanelData other)
        {
            // Both panels must be showing comparison sides; otherwise nothing is linked and false
            // is returned.
            if (!(_gridCurrent is GridViewModelCompare compareThis) || !(other is PanelDocumentModel otherPanel)
                || !(otherPanel._gridCurrent is GridViewModelCompare compareOther))
                return false;

            // Width sync maps each column of this side to the other side's column the comparison pairs it with.
            var compare = compareThis.DataSource;
            // This side counts as left when the comparison's left view is this document's view.
            bool left = ReferenceEquals(compare.ViewLeft, DocumentView?.DataView);
            var columnsOther = compare.ResolveColumns(!left).ToList();
            // Each pair is (index on this side, index on the other side). For example, if this
            // side's column 0 maps to the ID found at the other side's index 2, the pair is (0,
            // 2). A mapped ID with no match gives -1 and is dropped.
            var columnMap = compare.ResolveColumns(left)
                .Select((column, index) => (Left: index,
                    Right: columnsOther.FindIndex(columnOther => columnOther.ColumnViewID == column.ColumnMappedID)))
                .Where(map => map.Right >= 0).ToArray();
            // Both models share one sync object, so a width change on either side can reach the
            // other.
            var sync = new GridViewSync(compareThis, compareOther, columnMap);
            compareThis.GridViewWidthSync = sync;
            compareOther.GridViewWidthSync = sync;
            return true;
        }

        public bool CloseCompare()
        {
            if (!(_gridCurrent is GridViewModelCompare compareModel))
                return false;

            // The compare source is reset before the document's own grid is shown again and its
            // layout refreshed.
            compareModel.ResetView();
            GridModel = _gridModel;
            RefreshGridLayout();
            return true;
        }

        /// <summary>
        /// Freezes a copy of the rows around the top of the view, for example while a long action
        /// changes the document.
        /// </summary>
        public bool ShowSnapShot()
        {
            // A snapshot is only taken of the document's own grid when it has data, never of a
            // compare view or of another snapshot.
            if (!ReferenceEquals(_gridCurrent, _gridModel) || _gridModel.DataSource == null)
                return false;

            // Passes the top visible row (0 with no view) and SNAPSHOT_ROWS to the snapshot, which
            // reads from _gridModel.
            GridModel = new GridSnapshotModel(_gridModel, TopVisibleRow ?? 0, SNAPSHOT_ROWS);
            return true;
        }

        public bool CloseSnapShot()
        {
            if (!(_gridCurrent is GridSnapshotModel))
                return false;

            // The live grid comes back refreshed, since the document may have changed while the
            // snapshot was shown.
            GridModel = _gridModel;
            RefreshGridLayout();
            return true;
        }

        public void HoldNotify()
        {
            // Holds nest: each HoldNotify needs its own ReleaseNotify before a deferred refresh
            // runs.
            _holdNotify++;
        }

        /// <summary>
        /// True when the last hold ended and a refresh held back was made.
        /// </summary>
        public bool ReleaseNotify()
        {
            // Extra releases leave the count at zero rather than going negative.
            if (_holdNotify > 0)
                _holdNotify--;

            if (_holdNotify == 0 && _notifyPending)
            {
                _notifyPending = false;
                RefreshGridLayout();
                return true;
            }

            return false;
        }

        #endregion

        #region Document

        /// <summary>
        /// A document with no storage state becomes Session, and Loaded is sent straight away
        /// because no file read follows.
        /// </summary>
        public void Document_New(DataDocument dataDocument)
        {
            DataDocument = dataDocument;
            if (dataDocument != null && dataDocument.StorageStatus == StorageState.None)
                dataDocument.StorageStatus = StorageState.Session;
            SendDocumentChange(ChangeType.Loaded);
        }

        /// <summary>
        /// Reads a new document from the adapter. columnMappings, when given, lists for each
        /// column of the new document the source column it takes (null for an empty column).
        /// </summary>
        public void Document_New(IAdapter adapter, int?[] columnMappings)
        {
            // The document is set before the load starts, so LoadComplete can check that it is
            // still current when the result arrives.
            var document = new DataDocument("New Document", new Table(), adapter.Configuration);
            DataDocument = document;
            LoadDocument(document, adapter, columnMappings);
        }

        public void Document_Open(string strFileName)
        {
            // Because DataDocument is set first, CreateFileAdapter sees this new document's null
            // configuration. It then takes one from the extension's profile or the CSV default.
            var document = new DataDocument(Path.GetFileName(strFileName), new Table(), null) { FileName = strFileName };
            DataDocument = document;
            LoadDocument(document, CreateFileAdapter(strFileName), null);
        }

        public bool Document_CanSave()
        {
            // Save also needs a file name and CanSave(false). Save As needs only CanSave(true).
            return _dataDocument != null && !IsProcessing && _dataDocument.CanSave(false) && !string.IsNullOrEmpty(_dataDocument.FileName);
        }

        public bool Document_CanSaveAs()
        {
            return _dataDocument != null && !IsProcessing && _dataDocument.CanSave(true);
        }

        public bool Document_HasChanged()
        {
            return _dataDocument?.DocumentTable?.IsDirty() == true;
        }

        /// <summary>
        /// Saves to the document's own file, or asks for one. With closeOnComplete the document
        /// closes once the save finishes.
        /// </summary>
        public bool Document_Save(bool closeOnComplete)
        {
            // A second save is refused while this panel has an exchange.
            if (_dataDocument == null || _taskExchange != null)
                return false;

            // A source that cannot save in place, or a read-only document, goes through Save As
            // instead.
            if (!_dataDocument.SourceCanAutoSave() || _dataDocument.ReadOnly)
                return Document_SaveAs(closeOnComplete);

            return SaveDocument(_dataDocument.FileName, closeOnComplete);
        }

        public bool Document_SaveNow()
        {
            return Document_CanSave() && SaveDocument(_dataDocument.FileName, false);
        }

        public bool Document_SaveAs(bool closeOnComplete)
        {
            // Only this panel's own exchange stops it: the page is busy while the other side saves
            // (Documents_Save), and the commands ask Document_CanSaveAs.
            if (_dataDocument == null || _taskExchange != null || !_dataDocument.CanSave(true))
                return false;

            var message = new MsgShowSaveFile
            {
                FileName = _dataDocument.Name,
                Filter = "Delimited text (*.csv;*.tsv;*.txt)|*.csv;*.tsv;*.txt|All files (*.*)|*.*",
                OverwritePrompt = true
            };
            // The save goes ahead only when the mediator delivers the message and Proceed comes
            // back set; message.FileName then holds the path to write.
            if (!ApplicationInstance.Current.Mediator.SendOne(this, message) || !message.Proceed)
                return false;

            return SaveDocument(message.FileName, closeOnComplete);
        }

        /// <summary>
        /// Reads the file again, dropping unsaved edits.
        /// </summary>
        public void Document_Reload()
        {
            // Reload is skipped for a document with no file, and while this panel or the page is
            // processing.
            if (_dataDocument == null || string.IsNullOrEmpty(_dataDocument.FileName) || IsProcessing)
                return;

            LoadDocument(_dataDocument, CreateFileAdapter(_dataDocument.FileName), null);
        }

        /// <summary>
        /// Reads the file again when it changed on disk and the document has no edits.
        /// </summary>
        public void Document_Refresh()
        {
            if (_dataDocument != null && _dataDocument.SourceHasChanged() && !Document_HasChanged())
                Document_Reload();
        }

        public void Document_Close()
        {
            DocumentPage?.Document_Close(this);
        }

        private IAdapter CreateFileAdapter(string fileName)
        {
            // Configuration order: the data profile matched by the file extension, then the
            // document's own configuration, then the default CSV load configuration. Compression
            // from the file name, app settings and defaults are then applied in that order.
            var profile = DataProfileHelper.FindFromExtension(SharedResource.DataProfiles, Path.GetExtension(fileName));
            var userSettings = AppFacilities.UserSettings;
            IConfiguration configuration = profile?.ToConfiguration(false) ?? _dataDocument?.Configuration
                ?? DataApp.Shared.Engine.Helper.ConfigurationExtensions.CreateDefault_LoadCSV();
            configuration = configuration?.FileNameToCompressed(fileName)?.ApplySettings(AppFacilities.AppSettings, false)
                ?.ApplyDefaults(AppFacilities.AppSettings, false);

            // Exchange options come from the user settings, with auto-detection decided for this
            // file name.
            return AdapterMacros.CreateCSVFileAdaptor(fileName, configuration,
                userSettings.FetchExchangeOptionsFile(userSettings.ShouldAutoDetectFile(fileName)));
        }

        private void LoadDocument(DataDocument document, IAdapter adapter, int?[] columnMappings)
        {
            // The Loading status is set and reported before the action starts, so the page shows
            // it at once.
            document.StorageStatus = StorageState.Loading;
            UpdateStatus();

            // The completion is queued on the WPF dispatcher, so LoadComplete runs on the UI
            // thread.
            SetExchange(DocumentPage.Processor.Start<LoadFileTableAction, LoadFileTableParams, LoadFileTableResult>(
                new LoadFileTableParams { Source = adapter },
                tracker => Application.Current.Dispatcher.BeginInvoke(new Action(() => LoadComplete(document, tracker, columnMappings)))));
        }

        /// <summary>
        /// The page is busy from the start of an exchange until it ends, is replaced or the panel
        /// goes, so its start and complete calls come in pairs.
        /// </summary>
        private void SetExchange(ITracker tracker)
        {
            // The previous exchange is ended before the new one starts, so every ExchangeStart
            // gets exactly one ExchangeComplete.
            if (_taskExchange != null)
                DocumentPage?.Document_ExchangeComplete();
            _taskExchange = tracker;
            if (_taskExchange != null)
                DocumentPage?.Document_ExchangeStart();
        }

        private void LoadComplete(DataDocument document, ITracker<LoadFileTableResult> tracker, int?[] columnMappings)
        {
            // A tracker that was replaced, or cleared as in DisposeObject, is ignored.
            if (!ReferenceEquals(_taskExchange, tracker))
                return;
            SetExchange(null);

            // The exchange ends even when the document was replaced meanwhile; only the result is
            // dropped.
            if (!ReferenceEquals(document, _dataDocument))
                return;

            // A failed or empty result marks the document Invalid and shows an error. The
            // document's table is left as it was.
            if (!tracker.IsSucessful() || tracker.Result?.Result == null)
            {
                document.StorageStatus = StorageState.Invalid;
                DocumentPage?.ShowNotification(GetType(), $"Could not read {document.Name}.", MessageLevel.Error);
                UpdateStatus();
                return;
            }

            document.StorageStatus = StorageState.CheckingLicense;
            // Mappings, given only by Document_New with an adapter, rebuild the table with the
            // chosen columns.
            Table table = columnMappings == null ? tracker.Result.Result : MapColumns(tracker.Result.Result, columnMappings);
            document.Configuration = tracker.Result.Configuration;
            // A comparison and the grid read the view that ReplaceTable disposes, so they let go first.
            DocumentPage?.ClearDocumentCompare();
            _gridModel.DataSource = null;
            document.ReplaceTable(table);
            // Only a document with a file name calls ResetDirty. Otherwise the new table's dirty
            // state stays as ReplaceTable left it.
            if (!string.IsNullOrEmpty(document.FileName))
                document.DocumentTable?.ResetDirty();
            document.SourceSync();
            document.StorageStatus = StorageState.Loaded;

            // The grid is bound to the new view only after the table swap and the source sync.
            _gridModel.DataSource = document.MainView?.DataView;
            document.StorageStatus = StorageState.Session;

            UpdateTitle();
            UpdateReadOnly();
            RefreshGridLayout();
            UpdateStatus();
            SendDocumentChange(ChangeType.Loaded);
        }

        /// <summary>
        /// A table whose columns are taken from the source columns the mappings name.
        /// </summary>
        private static Table MapColumns(Table source, int?[] columnMappings)
        {
            var result = new Table();
            result.Columns.BeginEdit();
            foreach (int? mapping in columnMappings)
            {
                // For example, mappings {2, null, 0} over a three-column source give columns named
                // from source column 2, an empty name, and source column 0. A mapping at or past
                // the source column count counts as empty.
                string name = mapping.HasValue && mapping.Value < source.Columns.Count ? source.Columns[mapping.Value].Name : string.Empty;
                result.Columns.AddNextName(name);
            }
            result.Columns.EndEdit();

            foreach (Row rowSource in source.Rows)
            {
                Row row = result.CreateRow();
                result.Rows.Add(row);
                // Cells under an empty or out-of-range mapping are left unset.
                for (int index = 0; index < columnMappings.Length; index++)
                {
                    int? mapping = columnMappings[index];
                    if (mapping.HasValue && mapping.Value < source.Columns.Count)
                        row[result.Columns[index]] = rowSource[source.Columns[mapping.Value]];
                }
            }

            // The source table is disposed here, so only the returned table may be used
            // afterwards.
            source.Dispose();
            return result;
        }

        private bool SaveDocument(string fileName, bool closeOnComplete)
        {
            var document = _dataDocument;
            // Saving needs the main view; without one nothing starts and false is returned.
            var view = document?.MainView?.DataView;
            if (view == null)
                return false;

            // Without a document configuration, the one that CreateFileAdapter would pick for this
            // file name is used.
            IConfiguration configuration = document.Configuration ?? CreateFileAdapter(fileName).Configuration;
            var adapter = AdapterMacros.CreateCSVFileAdaptor(fileName, configuration, null);

            document.StorageStatus = StorageState.Saving;
            UpdateStatus();

            SetExchange(DocumentPage.Processor.Start<SaveFileTableAction, SaveFileTableParams, SaveFileTableResult>(
                new SaveFileTableParams { Target = adapter, Source = view, IsView = false },
                tracker => Application.Current.Dispatcher.BeginInvoke(new Action(() => SaveComplete(document, fileName, tracker, closeOnComplete)))));
            // True means the save has started; SaveComplete reports the outcome.
            return true;
        }

        private void SaveComplete(DataDocument document, string fileName, ITracker<SaveFileTableResult> tracker, bool closeOnComplete)
        {
            // Unlike LoadComplete, a stale tracker still updates the document; only the panel's
            // exchange is left alone.
            if (ReferenceEquals(_taskExchange, tracker))
                SetExchange(null);

            if (!tracker.IsSucessful())
            {
                document.StorageStatus = StorageState.SavedError;
                DocumentPage?.ShowNotification(GetType(), $"Could not save {fileName}.", MessageLevel.Error);
                // A failed save ends the close waiting for it, as a cancelled Save As does.
                if (DocumentPage?.ClosePending == true)
                    PageContainer?.ResetClosePending();
                UpdateStatus();
                return;
            }

            // On success the document takes the new file name, is marked clean, and sets the undo
            // stack's storage marker at this point.
            document.FileName = fileName;
            document.DocumentTable?.ResetDirty();
            document.UndoBroker.UndoStack.SetStorageMarker();
            document.SourceSync();
            document.StorageStatus = StorageState.Session;

            UpdateTitle();
            // Recent Files takes the name before UpdateStatus can close a page whose close is pending.
            PageContainer?.Document_AfterSave(this);
            UpdateStatus();

            // The close comes last, after the title, the page container and the status have seen
            // the saved state.
            if (closeOnComplete)
                Document_Close();
        }

        private void SendDocumentChange(ChangeType changeType)
        {
            // With no page, no change message is sent.
            if (DocumentPage != null)
                ScopedMediator?.SendAll(DocumentPage, new MsgDocumentChange(changeType));
        }

        #endregion
    }
}
