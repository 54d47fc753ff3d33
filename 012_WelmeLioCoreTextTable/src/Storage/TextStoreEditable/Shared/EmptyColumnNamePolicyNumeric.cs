using System;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared {
    /// <summary>
    /// The EmptyColumnNamePolicyNumeric class represents the policy where empty column names are numeric and
    /// in a bracketed format.
    /// </summary>
    public class EmptyColumnNamePolicyNumeric : IEmptyColumnNamePolicy {
        private int _columnCount = -1;
        private string _displayFormat = string.Empty;

        /// <summary>
        /// The EmptyColumNamePolicyNumeric class constructor.
        /// </summary>
        public EmptyColumnNamePolicyNumeric() {
        }

        /// <summary>
        /// Retrieve the name of the column.
        /// </summary>
        /// <param name="column">The column to evaluate.</param>
        /// <returns>The name to be displayed for the column.</returns>
        public string DisplayName(Column column) {
            // The digit width is recomputed only when the column count changes; for example 150
            // columns gives width 3 and the format "[000]", so column ordinal 4 shows as "[005]".
            var columns = column.Parent;
            if (columns != null && _columnCount != columns.Count) {
                _columnCount = columns.Count;
                int displayWidth = (int)Math.Floor(Math.Log10(_columnCount)) + 1;
                _displayFormat = "[" + new string('0', displayWidth) + "]";
            }
            // explicit default
            if (string.IsNullOrEmpty(_displayFormat)) {
                _displayFormat = "[00]";
            }
            return (column.Ordinal + 1).ToString(_displayFormat);
        }
    }
}
