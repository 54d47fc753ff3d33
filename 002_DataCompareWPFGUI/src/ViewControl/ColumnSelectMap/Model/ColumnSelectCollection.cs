/*
 * Mirrors a source column collection as a list of selectable entries, optionally sorted. Setting
 * SourceColumns unhooks and clears the old source, then loads the new one and listens to its
 * change events. Adds, removals, renames and resets are applied one by one; moves are ignored.
 * Between UpdatesHold and UpdatesRelease any change event is only noted, and on release the whole
 * list is reloaded once from the source.
 */
using DataCompare.WPFGUI.Model;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using System;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model
{
    public class ColumnSelectCollection : BoundItemCollectionSelect<Column, ColumnSelect>
    {
        private IColumnCollection _sourceColumns = null;
        /// <summary>
        /// True between UpdatesHold and UpdatesRelease.
        /// </summary>
        private bool _holdUpdates = false;
        /// <summary>
        /// Set when a column change arrives while updates are held, so release knows to reload.
        /// </summary>
        private bool _delayedReset = false;

        /// <summary>
        /// Entries are matched by column equality; sorting is only applied when asked for.
        /// </summary>
        public ColumnSelectCollection(bool sort) :
            base(
                (Column col) =>
                {
                    return new ColumnSelect(col);
                },
                ColumnEqualityComparer.Instance)
        {
            if (sort)
            {
                SortComparer = ColumnComparer.Instance;
            }
        }

        public IColumnCollection SourceColumns
        {
            get
            { 
                return _sourceColumns;
            }
            set
            {
                // Reassigning the same source does nothing, so the list is not reloaded
                // needlessly.
                if (!object.Equals(_sourceColumns, value))
                {
                    if (_sourceColumns != null)
                    {
                        _sourceColumns.ColumnChange -= _sourceColumns_ColumnChange;
                        Clear();
                    }

                    _sourceColumns = value;

                    if (_sourceColumns != null)
                    {
                        Load(_sourceColumns);
                        // Subscribed after loading, so the load itself is not seen as a change
                        // event.
                        _sourceColumns.ColumnChange += _sourceColumns_ColumnChange;
                    }
                }
            }
        }

        public bool TrySelectColumn(Column column)
                {
            if (column == null)
            {
                return false;
            }
            // Matched by column ID, so a different object with the same ID is still selected.
            ColumnSelect columnSelect = FindEntry(col => col.ID == column.ID);

            if (columnSelect != null)
            {
                columnSelect.IsSelected = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Falls back to the first entry when the ID is null or not found, and returns null only
        /// when the list is empty.
        /// </summary>
        public ColumnSelect FromID(uint? columnID) 
        {
            ColumnSelect columnFrom = null;

            if (columnID != null)
            {
                columnFrom = FindEntry(col => col.ID == columnID);
            }

            if ((columnFrom == null) && (Count > 0))
            {
                columnFrom = this[0];
            }
            return columnFrom;
        }

        /// <summary>
        /// Returns false if updates are already held; holds are not counted, so one release ends
        /// them all.
        /// </summary>
        public bool UpdatesHold()
        {
            if (_holdUpdates)
            {
                return false;
            }
            _holdUpdates = true;
            // Changes seen before this hold are not carried into it.
            _delayedReset = false;
            return true;
        }

        /// <summary>
        /// Returns true only when it had to reload because a change arrived while held.
        /// </summary>
        public bool UpdatesRelease()
        {
            if (!_holdUpdates)
            {
                return false;
            }
            _holdUpdates = false;

            if (_delayedReset)
            {
                _delayedReset = false;
                Load(_sourceColumns);
                return true;
            }
            return false;
        }

        private void _sourceColumns_ColumnChange(IColumnCollection sender, ColumnChangeEventArgs args)
        {
            // While held, every kind of change just marks the list for a full reload.
            if (_holdUpdates)
            {
                _delayedReset = true;
                return;
            }

            switch (args.Change)
            {
            case ColumnChangeType.Added:
                // The index refers to the sender's columns, so the new column is read from there.
                Add(sender[args.Index]);
                break;

            case ColumnChangeType.Removing:
                // Handled before the column leaves the source, while the index still points at it.
                Remove(sender[args.Index]);
                break;

            case ColumnChangeType.Changed:
                // A changed column only refreshes its entry's display name; a column with no entry
                // is skipped.
                FindEntry(sender[args.Index])?.FireChanged();
                break;

            case ColumnChangeType.Reset:
                Load(sender);
                break;

            // Moves need no action, since entries are ordered by the sort comparer or left in
            // place.
            case ColumnChangeType.Moved:
                break;

            }
        }
    }
}
