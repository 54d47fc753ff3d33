/*
 * Wraps a Column as a selectable list item, exposing the column itself, a 1-based Ordinal and a
 * display name from the DisplayName extension.
 */
namespace DataCompare.WPFGUI.Model {
    using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

    public class ColumnItem : ItemSelect<Column> {

        #region Constructors

        public ColumnItem(Column columnView)
            : base(columnView)
        { }

        #endregion Constructors

        #region Properties

        public Column Column => Model;

        public int Ordinal {
            // Shown 1-based: a column with ordinal 0 reports 1.
            get { return (Model.Ordinal + 1); }
        }

        public string DisplayName => Model.DisplayName();

        #endregion Properties

        /// <summary>
        /// Raises a change for DisplayName only; Ordinal is not re-raised.
        /// </summary>
        internal void FireChanged() {
            RaisePropertyChanged(nameof(DisplayName));
        }
    }
}
