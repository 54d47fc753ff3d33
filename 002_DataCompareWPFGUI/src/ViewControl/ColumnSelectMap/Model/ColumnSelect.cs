/*
 * Wraps a column as a selectable list entry, exposing a one-based ordinal, the display name and a
 * CanSelect flag that raises change notifications. FireChanged lets the owning collection refresh
 * the display name when the source column changes.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model
{
    public class ColumnSelect : ItemSelect<Column>
    {
        private bool _canSelect = true;

        public ColumnSelect(Column columnView)
            : base(columnView)
        {
        }

        public Column Column
        {
            get { return Model; }
        }

        public int Ordinal
        {
            // The column's zero-based ordinal plus one, so the first column shows as 1.
            get { return Model.Ordinal + 1; }
        }

        public string DisplayName
        {
            get { return Model.DisplayName(); }
        }

        public bool CanSelect
        {
            get { return _canSelect; }
            set { SetAndNotify(ref _canSelect, value); }
        }

        /// <summary>
        /// Only the display name is refreshed; the ordinal raises no notification here.
        /// </summary>
        internal void FireChanged()
        {
            RaisePropertyChanged("DisplayName");
        }
    }
}
