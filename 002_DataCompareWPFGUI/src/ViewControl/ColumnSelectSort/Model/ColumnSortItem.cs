using WelmeLio.Core.Common;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectSort.Model
{
	/// <summary>
	/// Stores information about the user option to sort a table by a column.
	/// </summary>
	public class ColumnSortItem : NotificationObject
	{
		private ColumnSortItemCollection _owner;
		private readonly Column  _sortColumn;
		private TextType      _textType;
		private SortDirection _sortDirection;

		/// <summary>
		/// Initialises a new instance of the <see cref="ColumnSortItem"/> class.
		/// </summary>
		/// <param name="column">The column being represented.</param>
		public ColumnSortItem(Column column)
		{
			_sortColumn    = column;
			_textType      = column.ColumnType;
			_sortDirection = SortDirection.Ascending;
		}

		/// <summary>
		/// Gets the underlying column.
		/// </summary>
		public Column SortColumn => _sortColumn;

		/// <summary>Gets the column name for display.</summary>
		public string DisplayName => _sortColumn.DisplayName();

		/// <summary>
		/// Gets and sets the type to use in grading the textstrings in the column.
		/// </summary>
		public TextType SortType
		{
			get => _textType;

			set
			{
				// Only a real change counts, so setting the same type again leaves the change
				// count alone.
				if (SetAndNotify(ref _textType, value))
					_owner?._IncChangeCount();
			}
		}

		/// <summary>
		/// Gets and sets the direction to rank the textstrings in the column.
		/// </summary>
		public SortDirection Direction
		{
			get => _sortDirection;

			set
			{
				if (SetAndNotify(ref _sortDirection, value))
				{
					_owner?._IncChangeCount();
					// SortAscending and SortDescending are derived from the direction, so bindings
					// to them must be told when it changes.
					RaisePropertyChanged(nameof(SortAscending));
					RaisePropertyChanged(nameof(SortDescending));
				}
			}
		}

		/// <summary>
		/// Gets and sets the column sorts in ascending order.
		/// </summary>
		public bool SortAscending
		{
			get => _sortDirection == SortDirection.Ascending;
			set => Direction = value ? SortDirection.Ascending : SortDirection.Descending;
		}

		/// <summary>
		/// Gets and sets the column sorts in descending order.
		/// </summary>
		public bool SortDescending
		{
			get => _sortDirection == SortDirection.Descending;
			// Setting false picks the other direction; for example, SortDescending = false gives
			// Ascending.
			set => Direction = value ? SortDirection.Descending : SortDirection.Ascending;
		}

		/// <summary>Gets or sets the collection owner.</summary>
		public ColumnSortItemCollection Owner
		{
			get => _owner;
			// Only the owning collection sets this, as items are added, removed or cleared, so
			// edits after removal are not counted.
			internal set => _owner = value;
		}

		/// <summary>Re-Raises the changed property events</summary>
		internal void FireChanged()
		{
			RaisePropertyChanged(nameof(DisplayName));
		}
	}
}
