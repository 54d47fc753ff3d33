/*
 * Collects, under one lock, the IDs of the rules that touched each column (by name), each row (by
 * ID) and each cell (by column name and row ID), and hands out copies of those IDs. Column and row
 * entries are sets, so a rule counts once. Cell entries are lists, so every change is counted.
 * Clear empties all three.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataApp.Shared.Engine.DataClean.Monitor
{
    /// <summary>
    /// Records which rules changed which columns, rows and cells while a table was cleaned (by
    /// column name and row ID), so a preview can show them.
    /// </summary>
    public class ChangeMonitorTrack
    {
        /// <summary>
        /// Column names match without regard to case, and a null name is stored under the empty
        /// string.
        /// </summary>
        private readonly Dictionary<string, HashSet<Guid>> _columns = new Dictionary<string, HashSet<Guid>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<ulong, HashSet<Guid>> _rows = new Dictionary<ulong, HashSet<Guid>>();
        /// <summary>
        /// A tuple key compares its string with the default ordinal comparer, so the cell methods
        /// upper-case the column name themselves to ignore case the way columns do.
        /// </summary>
        private readonly Dictionary<Tuple<string, ulong>, List<Guid>> _cells = new Dictionary<Tuple<string, ulong>, List<Guid>>();
        private readonly object _syncLock = new object();

        public void Clear()
        {
            lock (_syncLock)
            {
                _columns.Clear();
                _rows.Clear();
                _cells.Clear();
            }
        }

        public void AddColumnChange(string columnName, Guid ruleID)
        {
            lock (_syncLock)
            {
                Add(_columns, columnName ?? string.Empty, ruleID);
            }
        }

        public void AddRowChange(ulong rowID, Guid ruleID)
        {
            lock (_syncLock)
            {
                Add(_rows, rowID, ruleID);
            }
        }

        public void AddCellChange(string columnName, ulong rowID, Guid ruleID)
        {
            lock (_syncLock)
            {
                // Example: AddCellChange("City", 7, r) called twice gives one key ("CITY", 7)
                // whose list holds r twice. GetCellChange then returns {r}, and GetCellChangeCount
                // returns 2.
                var key = Tuple.Create((columnName ?? string.Empty).ToUpperInvariant(), rowID);
                if (!_cells.TryGetValue(key, out List<Guid> rules))
                    _cells[key] = rules = new List<Guid>();
                rules.Add(ruleID);
            }
        }

        /// <summary>
        /// The rules that changed the column, or null.
        /// </summary>
        public HashSet<Guid> GetColumnChange(IColumnEx column)
        {
            lock (_syncLock)
            {
                // A new set is returned, so the caller can read it while other threads keep adding
                // under the lock.
                return column != null && _columns.TryGetValue(column.Name ?? string.Empty, out HashSet<Guid> rules) ? new HashSet<Guid>(rules) : null;
            }
        }

        public HashSet<Guid> GetRowChange(IRowEx row)
        {
            lock (_syncLock)
            {
                return row != null && _rows.TryGetValue(row.ID, out HashSet<Guid> rules) ? new HashSet<Guid>(rules) : null;
            }
        }

        public HashSet<Guid> GetCellChange(IColumnEx column, IRowEx row)
        {
            lock (_syncLock)
            {
                return column != null && row != null && _cells.TryGetValue(Tuple.Create((column.Name ?? string.Empty).ToUpperInvariant(), row.ID), out List<Guid> rules) ? new HashSet<Guid>(rules) : null;
            }
        }

        /// <summary>
        /// How many times rules changed the cell.
        /// </summary>
        public int GetCellChangeCount(IColumnEx column, IRowEx row)
        {
            lock (_syncLock)
            {
                return column != null && row != null && _cells.TryGetValue(Tuple.Create((column.Name ?? string.Empty).ToUpperInvariant(), row.ID), out List<Guid> rules) ? rules.Count : 0;
            }
        }

        /// <summary>
        /// Creates the set for a key on its first change; adding the same rule again leaves the set
        /// as it is.
        /// </summary>
        private static void Add<TKey>(Dictionary<TKey, HashSet<Guid>> changes, TKey key, Guid ruleID)
        {
            if (!changes.TryGetValue(key, out HashSet<Guid> rules))
                changes[key] = rules = new HashSet<Guid>();
            rules.Add(ruleID);
        }
    }
}
