/*
 * Orders columns by ordinal, and by name under current-culture rules when ordinals tie. A null
 * column sorts before any column, and two nulls compare equal. The static Instance can be shared
 * by any caller.
 */
namespace DataCompare.WPFGUI.Model {
    using System;
    using System.Collections.Generic;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

    public class ColumnComparer : IComparer<Column> {
        public static readonly ColumnComparer Instance = new ColumnComparer();

        #region IComparer<Column> Implementation

        public int Compare(Column x, Column y) {
            if ((x == null) && (y == null)) return 0;
            if (x == null) return -1;
            if (y == null) return +1;

            // Example: ordinal 2 against ordinal 5 gives -3, so x sorts first.
            var difference = x.Ordinal - y.Ordinal;
            if (difference == 0) {
                difference = String.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
            }

            return difference;
        }

        #endregion IComparer<Column> Implementation
    }
}
