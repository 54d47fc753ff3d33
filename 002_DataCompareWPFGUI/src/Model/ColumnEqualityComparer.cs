/*
 * Treats two columns as the same when their IDs match and ignores every other property, so a
 * renamed or reordered column still matches. A null column equals only another null.
 */
namespace DataCompare.WPFGUI.Model {
    using System.Collections.Generic;
    using WelmeLio.Core.Extensions;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

    public class ColumnEqualityComparer : IEqualityComparer<Column> {
        public static readonly ColumnEqualityComparer Instance = new ColumnEqualityComparer();

        #region IEqualityComparer<Column> Implementation

        public bool Equals(Column x, Column y) {
            if ((x == null) && (y == null)) return true;
            if (x == null) return false;
            if (y == null) return false;

            return x.ID == y.ID;
        }

        public int GetHashCode(Column obj) {
            // The hash is built from the ID alone, which keeps it consistent with Equals.
            return HashCode.HashObject(17, obj.ID);
        }

        #endregion IEqualityComparer<Column> Implementation
    }
}
