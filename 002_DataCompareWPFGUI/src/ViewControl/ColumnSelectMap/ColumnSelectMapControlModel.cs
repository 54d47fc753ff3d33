/*
 * Lets the user pair columns from a left and a right column source into rows of a column map, mark
 * some rows as keys, and then read the pairs back as ColumnMap values. Assigning SourceColumnsLeft
 * or SourceColumnsRight fills the matching selectable column list and subscribes to that source's
 * ColumnChange event, so removals and resets in a source prune or clear the map. Every command
 * action wraps its edits between UpdatesHold and UpdatesRelease. While the hold is on, the event
 * handlers only set a pending flag. At release, the model recomputes which source columns can
 * still be chosen and re-sorts the map, but only if some handler was skipped during the hold.
 */
using DataCompare.Engine.Document.Compare.Model;
using DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model;
using WelmeLio.Core.MVVM;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.Text.Formatting.Cleaner;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap
{
    public class ColumnSelectMapControlModel : WelmeLio.Core.MVVM.EntityRelationship.Implimentation .BaseViewModel
    {
        /// <summary>
        /// Current left source; ColumnChange is subscribed on whatever instance is stored here, and
        /// is detached only when the property is reassigned.
        /// </summary>
        private IColumnCollection _columnsSourceLeft;
        private IColumnCollection _columnsSourceRight;
        /// <summary>
        /// True between UpdatesHold and UpdatesRelease; every event handler checks it through
        /// UpdatesHeldCheck and returns early while it is set.
        /// </summary>
        private bool _holdUpdates;
        /// <summary>
        /// Set when a handler was skipped during a hold, so UpdatesRelease knows the selectability
        /// refresh and the sort must run once.
        /// </summary>
        private bool _updatePending;
        private readonly ColumnSelectCollection _viewColumnSourceLeft;
        private readonly ColumnSelectCollection _viewColumnSourceRight;
        /// <summary>
        /// Rows of the map; each row's LeftColumn or RightColumn may be null, and a row with both
        /// sides null is dropped by RemoveUnmapped.
        /// </summary>
        private readonly ColumnMapItemCollection _viewColumnMap;
        /// <summary>
        /// The command fields start null and are built lazily by their property getters, then
        /// cached so bindings always receive the same instance.
        /// </summary>
        private RelayCommand _relayCmdRemoveAll;
        private RelayCommand _relayCmdUpdateKey;
        private RelayCommand _relayCmdAutoMap;
        private RelayCommand _relayCmdAddColumn;
        private RelayCommand _relayCmdAddOverlay;
        private RelayCommand _relayCmdRemoveColumn;

        public ColumnSelectMapControlModel()
        {
            _viewColumnSourceLeft = new ColumnSelectCollection(true);
            _viewColumnSourceRight = new ColumnSelectCollection(true);
            // The factory wraps each ColumnMapItem in an ItemSelect, which provides the IsSelected
            // state the commands set on rows.
            _viewColumnMap = new ColumnMapItemCollection(rule => new WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemSelect<ColumnMapItem>(rule));
            _viewColumnMap.CollectionChanged += _viewColumnMap_CollectionChanged;
            _viewColumnMap.ItemModelChanged += _viewColumnMap_ItemModelChanged;
        }

        /// <summary>
        /// Only the map handlers are detached here; the source ColumnChange subscriptions are
        /// removed only by assigning another value to the source properties.
        /// </summary>
        protected override void DisposeObject()
        {
            _viewColumnMap.CollectionChanged -= _viewColumnMap_CollectionChanged;
            _viewColumnMap.ItemModelChanged -= _viewColumnMap_ItemModelChanged;
            base.DisposeObject();
        }
        public IColumnCollection SourceColumnsLeft
        {
            get
            {
                return _columnsSourceLeft;
            }
            set
            {
                // Assigning the same or an equal collection does nothing, so the map is not
                // cleared and no handler is added twice.
                if (!Object.Equals(_columnsSourceLeft, value))
                {
                    if(_columnsSourceLeft != null)
                    {
                        _columnsSourceLeft.ColumnChange -= _leftColumns_ColumnChange;
                        // The map is cleared whenever an existing source is replaced, because its
                        // rows refer to columns of the old source; the first assignment from null
                        // leaves the map as it is.
                        _viewColumnMap.Clear();
                        _viewColumnSourceLeft.SourceColumns = null;
                    }
                    _columnsSourceLeft = value;

                    if (_columnsSourceLeft != null)
                    {
                        // The view list is fed before subscribing, so a change event from the new
                        // source always finds its view list already filled.
                        _viewColumnSourceLeft.SourceColumns = _columnsSourceLeft;
                        _columnsSourceLeft.ColumnChange += _leftColumns_ColumnChange;
                    }
                }
            }
        }
        public IColumnCollection SourceColumnsRight
        {
            get
            {
                return _columnsSourceRight;
            }
            set
            {
                if (!Object.Equals(_columnsSourceRight, value))
                {
                    if (_columnsSourceRight != null)
                    {
                        _columnsSourceRight.ColumnChange -= _rightColumns_ColumnChange;
                        _viewColumnMap.Clear();
                        _viewColumnSourceRight.SourceColumns = null;
                    }

                    _columnsSourceRight = value;
                    
                    if (_columnsSourceRight != null)
                    {
                        _viewColumnSourceRight.SourceColumns = _columnsSourceRight;
                        _columnsSourceRight.ColumnChange += _rightColumns_ColumnChange;
                    }
                }
            }
        }

        public bool UpdatesHeld
        {
            get { return _holdUpdates; }
        }
        /// <summary>
        /// Returns false without touching any state if a hold is already active; otherwise starts
        /// one, holds the map's events and clears any stale pending flag so only handlers skipped
        /// during this hold count.
        /// </summary>
        public bool UpdatesHold()
        {
            if (_holdUpdates)
                return false;
            _viewColumnMap.HoldEvents();
            _holdUpdates = true;
            _updatePending = false;
            return true;
        }

        /// <summary>
        /// Called at the top of each handler: while held it records that work was skipped and
        /// returns true so the handler exits; otherwise it returns false and the handler runs
        /// normally.
        /// </summary>
        public bool UpdatesHeldCheck()
        {
            if (_holdUpdates)
            {
                _updatePending = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns false if no hold is active, and true only when deferred work actually ran.
        /// </summary>
        public bool UpdatesRelease()
        {
            if (!_holdUpdates)
                return false;
            // Map events are released before the flag is cleared.
            _viewColumnMap.ReleaseEvents();
            _holdUpdates = false;
            if(_updatePending)
            {
                _updatePending = false;
                // Selectability is recomputed before SortDirect runs, matching the order used by
                // the item-changed handler.
                UpdateSelectableColumns();
                _viewColumnMap.SortDirect();
                return true;
            }
            return false;
        }

        public ColumnSelectCollection ViewColumnsSourceLeft
        {
            get { return _viewColumnSourceLeft; }
        }
        public ColumnSelectCollection ViewColumnsSourceRight
        {
            get { return _viewColumnSourceRight; }
        }
        public ColumnMapItemCollection ViewColumnsMap
        {
            get { return _viewColumnMap; }
        }
        /// <summary>
        /// A row counts as a key only if IsKey is set and both sides are mapped; a key row with one
        /// empty side is ignored.
        /// </summary>
        public bool HaveKey()
        {
            return _viewColumnMap.GetAllItems(map => (bool)map.IsKey && map.LeftColumn != null && map.RightColumn != null).Any();
        }

        /// <summary>
        /// Lazy iterator: the filter runs when the caller enumerates, so the result reflects the
        /// map at that moment rather than when the method was called.
        /// </summary>
        public IEnumerable<ColumnMap> CreateKeyMap()
        {
            foreach (ColumnMap m in _viewColumnMap.GetAllItems(map => (bool)map.IsKey && map.LeftColumn != null && map.RightColumn != null).Select(map => new ColumnMap(map.LeftColumn, map.RightColumn, (bool)map.IsKey)))
            {
                yield return m;
            }
        }

        public bool HaveMap()
        {
            return _viewColumnMap.GetAllItems(map => map.LeftColumn != null && map.RightColumn != null).Any();
        }

        /// <summary>
        /// Skips half-mapped rows and passes each row's key flag through; for rows (A,A2), (B,null)
        /// and (null,C2) it yields one ColumnMap, A to A2.
        /// </summary>
        public IEnumerable<ColumnMap> CreateMap()
        {
            foreach (ColumnMap m in _viewColumnMap.GetAllItems(map => map.LeftColumn != null && map.RightColumn != null).Select(map => new ColumnMap(map.LeftColumn, map.RightColumn, (bool)map.IsKey)))
            {
                yield return m;
            }
        }

        public RelayCommand CommandUpdateKey
        {
            get { return _relayCmdUpdateKey ?? (_relayCmdUpdateKey = new RelayCommand(ActionUpdateKey, ActionCanUpdateKey)); }
        }
        /// <summary>
        /// Codes: T toggles the key flag on the selected rows, A sets it, R clears it, and C clears
        /// it on every row; an unknown code changes nothing but still holds and releases.
        /// </summary>
        private void ActionUpdateKey(object objParam)
        {
            string strCode = objParam.GetParameter<string>("A");

            UpdatesHold();
            switch (strCode)
            {
                case "T":
                    foreach (ColumnMapItem map in _viewColumnMap.GetSelectedItems())
                    {
                        map.IsKey = !(bool)map.IsKey;
                    }
                    break;
                case "A":
                    foreach (ColumnMapItem map in _viewColumnMap.GetSelectedItems())
                    {
                        map.IsKey = true;
                    }
                    break;
                case "R":
                    foreach (ColumnMapItem map in _viewColumnMap.GetSelectedItems())
                    {
                        map.IsKey = false;
                    }
                    break;
                case "C":
                    foreach (ColumnMapItem map in _viewColumnMap.GetAllItems())
                    {
                        map.IsKey = false;
                    }
                    break;
            }
            UpdatesRelease();
        }

        /// <summary>
        /// T, A and R need at least one selected row, C needs at least one row, and any other code
        /// disables the command.
        /// </summary>
        private bool ActionCanUpdateKey(object objParam)
        {
            string strCode = objParam.GetParameter<string>("A");
            switch (strCode)
            {
                case "T":
                case "A":
                case "R":
                    return _viewColumnMap.SelectedCount > 0; 
                case "C":
                    return _viewColumnMap.Count > 0;
                default:
                    return false;
            }
        }

        public RelayCommand CommandAutoMap 
        { 
            get { return _relayCmdAutoMap ?? (_relayCmdAutoMap = new RelayCommand(ActionAutoMap, ActionCanAutoMap)); } 
        }
        
        /// <summary>
        /// The sort comparer is removed during the fill so rows keep insertion order while they are
        /// added, then restored before release so the deferred SortDirect applies it. N maps by
        /// name and P by position; both discard the existing map first.
        /// </summary>
        private void ActionAutoMap(object objParam)
        {
            string strMap = objParam.GetParameter<string>("N");
            var sortComparer = _viewColumnMap.SortComparer;
            _viewColumnMap.SortComparer = null;
            UpdatesHold();

            switch (strMap)
            {
                case "N":
                    AutoFill_Name();
                    break;
                case "P":
                    AutoFill_Ordinal();
                    break;
            }

            _viewColumnMap.SortComparer = sortComparer;
            UpdatesRelease();
        }
        private bool ActionCanAutoMap(object objParam)
        {
            // Enabled only when both view lists have columns; this checks the view lists, while
            // the fill methods also return early when either source is null.
            return _viewColumnSourceLeft.Count > 0 && _viewColumnSourceRight.Count > 0;
        }

        public RelayCommand CommandAddColumn
        {
            get { return _relayCmdAddColumn ?? (_relayCmdAddColumn = new RelayCommand(ActionAddColumn, ActionCanAddColumn)); }
        }
        /// <summary>
        /// Appends one new row per selected column of the chosen side; parameter L picks the left
        /// list, and any other value picks the right.
        /// </summary>
        private void ActionAddColumn(object objParam)
        {
            string lr = objParam.GetParameter<string>("L");
            // The selection is copied to a list before any map edits begin, so the loop works on a
            // fixed set of columns.
            var lstColumns = (lr == "L" ? _viewColumnSourceLeft : _viewColumnSourceRight).GetSelectedItems().ToList();
            UpdatesHold();
            int lastIndex;
            foreach (Column column in lstColumns)
            {
                // AddLeft and AddRight return the index of the new row, which is then selected so
                // the user sees what was added.
                lastIndex = (lr == "L" ? _viewColumnMap.AddLeft(column) : _viewColumnMap.AddRight(column));
                _viewColumnMap[lastIndex].IsSelected = true;
            }
            UpdatesRelease();
        }

        private bool ActionCanAddColumn(object objParam)
        {
            string lr = objParam.GetParameter<string>("L");
            return (lr == "L" ? _viewColumnSourceLeft : _viewColumnSourceRight).SelectedCount > 0;
        }

        public RelayCommand CommandAddOverlay
        {
            get { return _relayCmdAddOverlay ?? (_relayCmdAddOverlay = new RelayCommand(ActionAddOverlay, ActionCanAddOverlay)); }
        }
        /// <summary>
        /// Writes the selected source columns into consecutive rows, starting at the first selected
        /// row or at row 0 if none is selected, replacing that side of each row. For example, with
        /// two columns X and Y, three rows and row 2 selected, X goes into row 2, and Y gets a new
        /// row appended because index 3 is past the end.
        /// </summary>
        private void ActionAddOverlay(object objParam)
        {
            string lr = objParam.GetParameter<string>("L");
            var lstColumns = (lr == "L" ? _viewColumnSourceLeft : _viewColumnSourceRight).GetSelectedItems().ToList();
            int targetIndex = _viewColumnMap.FirstSelectedIndex();
            var sortComparer = _viewColumnMap.SortComparer;
            if(targetIndex < 0)
            {
                targetIndex = 0;
            }
            // With no comparer set, indexes stay stable while rows are appended and overwritten
            // inside the loop.
            _viewColumnMap.SortComparer = null;
            UpdatesHold();
            foreach (Column column in lstColumns)
            {
                if (targetIndex >= _viewColumnMap.Count)
                {
                    // Add returns the new row's index, so targetIndex points at the appended row
                    // even if it differs from Count.
                    targetIndex = _viewColumnMap.Add(new ColumnMapItem());
                }
                if(lr=="L")
                {
                    // The column is first cleared from any row that already holds it on this side,
                    // so each column ends up on at most one row.
                    _viewColumnMap.ClearMapLeft(column);
                    _viewColumnMap[targetIndex].Model.LeftColumn = column;
                }
                else
                {
                    _viewColumnMap.ClearMapRight(column);
                    _viewColumnMap[targetIndex].Model.RightColumn = column;
                }
                _viewColumnMap[targetIndex].IsSelected = true;
                targetIndex++;
            }
            // Clearing may leave rows with neither side set; they are removed before the comparer
            // is restored.
            _viewColumnMap.RemoveUnmapped();
            _viewColumnMap.SortComparer = sortComparer;
            UpdatesRelease();
        }

        private bool ActionCanAddOverlay(object objParam)
        {
            string lr = objParam.GetParameter<string>("L");
            return (lr == "L" ? _viewColumnSourceLeft : _viewColumnSourceRight).SelectedCount > 0;
        }

        public RelayCommand CommandRemoveColumn
        {
            get { return _relayCmdRemoveColumn ?? (_relayCmdRemoveColumn = new RelayCommand(ActionRemoveColumn, ActionCanRemoveColumn)); }
        }
        /// <summary>
        /// A removes the selected rows outright and tries to reselect their columns in the source
        /// lists; L or R empties only that side, and then drops rows that were left with no column
        /// at all.
        /// </summary>
        private void ActionRemoveColumn(object objParam)
        {
            string lr = objParam.GetParameter<string>("A");
            // The selected rows are copied first because Remove changes the collection the
            // selection comes from.
            var lstColumns = _viewColumnMap.GetSelectedItems().ToList();
            UpdatesHold();
            switch (lr)
            {
                case "A":
                    foreach (ColumnMapItem item in lstColumns)
                    {
                        _viewColumnMap.Remove(item);
                        _viewColumnSourceLeft.TrySelectColumn(item.LeftColumn);
                        _viewColumnSourceRight.TrySelectColumn(item.RightColumn);
                    }
                    break;
                case "L":
                    foreach (ColumnMapItem item in lstColumns)
                    {
                        item.LeftColumn = null;
                    }
                    _viewColumnMap.RemoveUnmapped();
                    break;
                case "R":
                    foreach (ColumnMapItem item in lstColumns)
                    {
                        item.RightColumn = null;
                    }
                    _viewColumnMap.RemoveUnmapped();
                    break;
            }

            UpdatesRelease();
        }
        private bool ActionCanRemoveColumn(object objParam)
        {
            return _viewColumnMap.SelectedCount > 0;
        }

        public RelayCommand CommandRemoveAll
        {
            get { return _relayCmdRemoveAll ?? (_relayCmdRemoveAll = new RelayCommand(ActionRemoveAll, ActionCanRemoveAll)); }
        }
        /// <summary>
        /// A clears the whole map, while L and R call the map's ClearRemoveMapLeft or
        /// ClearRemoveMapRight for the chosen side.
        /// </summary>
        private void ActionRemoveAll(object objParam)
        {
            string lr = objParam.GetParameter<string>("A");
            UpdatesHold();
            switch (lr)
            {
                case "A":
                    _viewColumnMap.Clear();
                    break;
                case "L":
                    _viewColumnMap.ClearRemoveMapLeft();
                    break;
                case "R":
                    _viewColumnMap.ClearRemoveMapRight();
                    break;
            }
            UpdatesRelease();
        }
        private bool ActionCanRemoveAll(object objParam)
        {
            return _viewColumnMap.Count > 0;
        }

        /// <summary>
        /// While a hold is active, the change is only flagged as pending; the deferred release
        /// recomputes selectability and sorts, but does not repeat the case handling below.
        /// </summary>
        private void _leftColumns_ColumnChange(IColumnCollection sender, ColumnChangeEventArgs args)
        {
            if (UpdatesHeldCheck())
                return;

            switch (args.Change)
            {
                case ColumnChangeType.Changed:
                    // The row is found by column ID, and only the first matching row is refreshed
                    // so its display picks up the changed column.
                    _viewColumnMap.Find(col => col.LeftColumn != null && col.LeftColumn.ID == sender[args.Index].ID)?.FireChanged();
                    break;
                case ColumnChangeType.Removing:
                    // Removing arrives before the column is gone, so sender[args.Index] still
                    // returns the column whose rows must be dropped.
                    _viewColumnMap.Remove(sender[args.Index]);
                    break;
                case ColumnChangeType.Reseting:
                    _viewColumnMap.Clear();
                    break;
                // Added and Moved need no map change here, since a new column is not yet mapped.
                case ColumnChangeType.Added:
                case ColumnChangeType.Moved:
                    break;
            }
        }
        
        /// <summary>
        /// Mirror of the left handler, matching rows on RightColumn instead.
        /// </summary>
        private void _rightColumns_ColumnChange(IColumnCollection sender, ColumnChangeEventArgs args)
        {
            if (UpdatesHeldCheck())
                return;
            switch (args.Change)
            {
                case ColumnChangeType.Changed:
                    _viewColumnMap.Find(col => col.RightColumn != null && col.RightColumn.ID == sender[args.Index].ID)?.FireChanged();
                    break;
                case ColumnChangeType.Removing:
                    _viewColumnMap.Remove(sender[args.Index]);
                    break;
                case ColumnChangeType.Reseting:
                    _viewColumnMap.Clear();
                    break;
                case ColumnChangeType.Added:
                case ColumnChangeType.Moved:
                    break;
            }
        }

        /// <summary>
        /// Any add, remove or reset in the map changes which source columns are already used, so
        /// their selectability is recomputed.
        /// </summary>
        private void _viewColumnMap_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UpdatesHeldCheck())
                return;
            UpdateSelectableColumns();
        }
        /// <summary>
        /// An edit inside a row can change both which columns are in use and the row's sort
        /// position, so this handler also re-sorts.
        /// </summary>
        private void _viewColumnMap_ItemModelChanged(object sender, ItemModelChangedEventArgs<ColumnMapItem, WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemSelect<ColumnMapItem>> args)
        {
            if (UpdatesHeldCheck())
                return;
            UpdateSelectableColumns();
            _viewColumnMap.SortDirect();
        }

        /// <summary>
        /// A source column that appears on its side in any row becomes unselectable; for example,
        /// if the left column Id sits in some row, Id in the left list gets CanSelect false.
        /// </summary>
        private void UpdateSelectableColumns()
        {
            foreach(ColumnSelect col in _viewColumnSourceLeft)
            {
                col.CanSelect = !_viewColumnMap.ContainsLeft(col.Column);
            }
            foreach (ColumnSelect col in _viewColumnSourceRight)
            {
                col.CanSelect = !_viewColumnMap.ContainsRight(col.Column);
            }
        }

        /// <summary>
        /// Pairs columns by name after normalizing with TextCleanerSpace, comparing
        /// case-insensitively under the current culture. Each left column gets a row in left view
        /// order, and each right column is used at most once. Unmatched right columns are then
        /// appended in right view order. Left ID and Name with right id and Date give rows (ID,id),
        /// (Name,null) and (null,Date).
        /// </summary>
        public void AutoFill_Name()
        {
            if (_columnsSourceLeft == null)
                return;
            if (_columnsSourceRight == null)
                return;
            int i = 0;
            ColumnMapItem map;
            TextCleanerSpace cleaner = new TextCleanerSpace();
            // The lookup is built from the right source before the map is cleared; matched entries
            // are removed from it, so a later left column with the same normalized name gets no
            // partner.
            var rights = AutoFill_MakeNameMap(_columnsSourceRight, cleaner);
            _viewColumnMap.Clear();
            for (i = 0; i < _viewColumnSourceLeft.Count; i++)
            {
                map = new ColumnMapItem();
                Column col = _viewColumnSourceLeft[i].Model;
                map.LeftColumn = col;
                string strColName = cleaner.CleanText(col.Name);
                if (rights.TryGetValue(strColName, out Column tmp))
                {
                    map.RightColumn = tmp;
                    rights.Remove(strColName);
                }
                _viewColumnMap.Add(map);
            }
            // The second pass uses the column stored in the lookup, not col, so when two right
            // columns share a normalized name only the later one, which the dictionary kept, is
            // ever placed.
            for (i = 0; i < _viewColumnSourceRight.Count; i++)
            {
                Column col = _viewColumnSourceRight[i].Model;
                string strColName = cleaner.CleanText(col.Name);
                if (rights.TryGetValue(strColName, out Column tmp))
                {
                    map = new ColumnMapItem();
                    map.RightColumn = tmp;
                    rights.Remove(strColName);
                    _viewColumnMap.Add(map);
                }
            }
        }
        /// <summary>
        /// Pairs columns by position up to the longer list; with 3 left and 5 right columns it
        /// builds 5 rows, and the last two have only a right column.
        /// </summary>
        public void AutoFill_Ordinal()
        {
            if (_columnsSourceLeft == null)
                return;
            if (_columnsSourceRight == null)
                return;
            int i = 0;
            int maxCount = Math.Max(_viewColumnSourceLeft.Count, _viewColumnSourceRight.Count);
            _viewColumnMap.Clear();
            for (i = 0; i < maxCount; i++)
            {
                ColumnMapItem map = new ColumnMapItem();
                if (i < _viewColumnSourceLeft.Count)
                {
                    map.LeftColumn = _viewColumnSourceLeft[i].Model;
                }
                if (i < _viewColumnSourceRight.Count)
                {
                    map.RightColumn = _viewColumnSourceRight[i].Model;
                }
                _viewColumnMap.Add(map);
            }
        }

        /// <summary>
        /// The key comparer is case-insensitive under the current culture; when two columns
        /// normalize to the same key, the later one overwrites the earlier.
        /// </summary>
        private Dictionary<string, Column> AutoFill_MakeNameMap(IColumnCollection columns, TextCleanerSpace textCleaner)
        {
            Dictionary<string, Column> dictMap = new Dictionary<string, Column>(StringComparer.CurrentCultureIgnoreCase);
            foreach (Column column in columns)
            {
                dictMap[textCleaner.CleanText(column.Name)] = column;
            }
            return dictMap;
        }
    }
}
