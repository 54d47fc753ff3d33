/*
 * Describes one sort key: a column, the text type its cells are parsed as, and a direction. The
 * first constructor takes the type from the column; the second sets it explicitly. Type and
 * direction can be changed only within the assembly, which RowSortEditable.Set uses to change
 * direction in place.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation
{
    public class RowSortProperty {
        #region Constructor(s)
        internal RowSortProperty(Column colCompare, SortDirection dirDirection) {
            _colSource = colCompare; _sortType = colCompare.ColumnType; _dirDirection = dirDirection;
        }
        /// <summary>
        /// Lets a column be sorted as a type other than its own ColumnType.
        /// </summary>
        internal RowSortProperty(Column colCompare, TextType sortType, SortDirection dirDirection) {
            _colSource = colCompare; _sortType = sortType; _dirDirection = dirDirection;
        }
        #endregion

        #region Properties
        public Column Column { get { return _colSource; } }
        public TextType SortType { get { return _sortType; } internal set { _sortType = value; } }
        public SortDirection Direction { get { return _dirDirection; } internal set { _dirDirection = value; } }
        #endregion

        #region Private Data Structures
        private readonly Column _colSource; private TextType _sortType; private SortDirection _dirDirection;
        #endregion
    }
}
