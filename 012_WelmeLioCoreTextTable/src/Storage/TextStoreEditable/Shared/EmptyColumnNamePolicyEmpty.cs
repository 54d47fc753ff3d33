using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared {
    /// <summary>
    /// The EmptyColumNamePolicyEmpty class represents the policy where empty column names are empty.
    /// </summary>
    public class EmptyColumnNamePolicyEmpty : IEmptyColumnNamePolicy {
        /// <summary>
        /// The EmptyColumnNamePolicyEmpty class constructor.
        /// </summary>
        public EmptyColumnNamePolicyEmpty() {
        }

        /// <summary>
        /// Retrieve the name of the column.
        /// </summary>
        /// <param name="column">The column to evaluate.</param>
        /// <returns>The name to be displayed for the column.</returns>
        public string DisplayName(Column column) {
            return string.Empty;
        }
    }
}
