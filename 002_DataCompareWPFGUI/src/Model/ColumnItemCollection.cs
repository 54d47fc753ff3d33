/*
 * Keeps ColumnItem wrappers in step with an IColumnCollection, matching items to columns by ID.
 * Assigning SourceColumns detaches the old source, clears the items, loads the new source and then
 * handles each add, edit, removal or reset as it arrives. Between UpdatesHold and UpdatesRelease
 * no change is applied, and any change made during the hold causes one full reload on release.
 * When the collection is built with sort true, items are ordered by ColumnComparer.
 */
namespace DataCompare.WPFGUI.Model {
    using System;
    using System.Collections.Generic;
    using WelmeLio.Core.Collections;
    using WelmeLio.Core.Collections.Interfaces;
    using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
    using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

    public class ColumnItemCollection : BoundItemCollectionSelect<Column, ColumnItem> {
        private IColumnCollection _sourceColumns;
        private bool _holdUpdates;
        private bool _delayedReset;

        #region Constructors

        public ColumnItemCollection(bool sort)
            : base((Column col) => (new ColumnItem(col)), ColumnEqualityComparer.Instance) {
            if (sort) {
                SortComparer = ColumnComparer.Instance;
            }
        }

        #endregion Constructors

        #region Public Methods

        public IColumnCollection SourceColumns {
            get { return _sourceColumns; }
            set {
                // Reassigning the same source does nothing, so the handler is not attached twice.
                if (!Object.Equals(_sourceColumns, value)) {
                    if (_sourceColumns != null) {
                        _sourceColumns.ColumnChange -= _sourceColumns_ColumnChange;
                        Clear();
                    }

                    _sourceColumns = value;

                    if (_sourceColumns != null) {
                        Load(_sourceColumns);
                        _sourceColumns.ColumnChange += _sourceColumns_ColumnChange;
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to the first item when the ID is null or not found, and returns null only
        /// when the collection is empty. For example, ID 7 absent among three items gives this[0].
        /// </summary>
        public ColumnItem FromID(uint? columnID) {
            ColumnItem result = null;

            if (columnID.HasValue) {
                result = FindEntry((Column col) => (col.ID == columnID.GetValueOrDefault()));
            }

            if ((result == null) && (Count > 0)) {
                result = this[0];
            }

            return result;
        }

        /// <summary>
        /// When a hold is already active, this returns false and leaves the pending flag untouched.
        /// A new hold starts with no reload pending.
        /// </summary>
        public bool UpdatesHold() {
            if (_holdUpdates) return false;

            _holdUpdates = true;
            _delayedReset = false;
            return true;
        }

        /// <summary>
        /// Returns true only when a change arrived during the hold and the source was reloaded.
        /// </summary>
        public bool UpdatesRelease() {
            if (!_holdUpdates) return false;

            _holdUpdates = false;
            if (_delayedReset) {
                _delayedReset = false;
                Load(_sourceColumns);
                return true;
            }

            return false;
        }

        #endregion Public Methods

        #region Support Methods

        private void _sourceColumns_ColumnChange(IColumnCollection sender, ColumnChangeEventArgs args) {
            if (_holdUpdates) {
                // Only a flag is kept, not the change itself, so release reloads the whole source
                // instead of replaying events.
                _delayedReset = true;
                return;
            }

            switch (args.Change) {
                case ColumnChangeType.Added:
                    Add(sender[args.Index]);
                    break;
                case ColumnChangeType.Changed:
                    // The lookup uses the ID-based equality comparer, and only the wrapper's
                    // display name is refreshed.
                    var item = FindEntry(sender[args.Index]);
                    if (item != null) {
                        item.FireChanged();
                    }
                    break;
                case ColumnChangeType.Reset:
                    Load(sender);
                    break;
                case ColumnChangeType.Removed:
                    Remove(sender[args.Index]);
                    break;
            }
        }

        #endregion Support Methods
    }
}
