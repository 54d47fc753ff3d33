using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using DataCompare.WPFGUI.Model;
using DataCompare.WPFGUI.ViewControl.ColumnSelectSort.Model;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectSort
{
	/// <summary>
	/// The ColumnSelectSortControlModel class is a viewmodel for the ColumnSelectSortControl in the DataCompare product suite.
	/// </summary>
	public class ColumnSelectSortControlModel : NotificationObject
	{
		private string _sourceTitle   = "Source Columns";
		private string _selectedTitle = "Sort Columns";

		private IColumnCollection               _columnsSource;
		private bool                            _holdUpdates;
		private bool                            _delayedReset;
		private readonly ColumnItemCollection   _viewColumnSource;
		private readonly ColumnSortItemCollection _viewColumnSort;
		private readonly List<ListEntry<TextType>>          _columnTypes;

		RelayCommand _relayCmdSyncColumns;
		RelayCommand _relayCmdAddColumn;
		RelayCommand _relayCmdRemoveColumn;
		RelayCommand _relayCmdMoveUp;
		RelayCommand _relayCmdMoveDown;

		/// <summary>
		/// Initialises a new instance of the <see cref="ColumnSelectSortControlModel"/> class.
		/// </summary>
		public ColumnSelectSortControlModel()
		{
			_viewColumnSource = new ColumnItemCollection(true);
			_viewColumnSort   = new ColumnSortItemCollection(rule => new ItemSelect<ColumnSortItem>(rule));

			// Load the localised Column Sort rules
			_columnTypes  = WelmeLio.Core.Text.Helper.Enum<TextType>.GetDisplayList().ToList();
		}

		/// <summary>Gets or sets the table whose columns are described by the <see cref="ColumnSelectSortControlModel"/></summary>
		public IColumnCollection SourceColumns
		{
			get => _columnsSource;

			set
			{
				// Setting the same table again does nothing, so the handler is never attached
				// twice.
				if (!Equals(_columnsSource, value))
				{
					if (_columnsSource != null)
					{
						// The handler is detached from the old table before switching, so changes
						// in a table no longer shown cannot alter this sort.
						_columnsSource.ColumnChange -= _observableSource_ColumnChange;

						// ReSharper disable once PossibleNullReferenceException
						_viewColumnSort.Clear();
						_viewColumnSource.SourceColumns = null;
					}

					_columnsSource = value;

					if (_columnsSource != null)
					{
						_viewColumnSource.SourceColumns = _columnsSource;
						_columnsSource.ColumnChange += _observableSource_ColumnChange;
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the title used in the Source Columns as defined by the DataCompare project owner.
		/// This is visible to the DataCompare user.
		/// </summary>
		public string SourceTitle
		{
			get => _sourceTitle;
			set => SetAndNotify(ref _sourceTitle, value);
		}

		/// <summary>
		/// Gets and sets the title used in the Selected Columns as defined by the DataCompare project owner.
		/// This is visible to the DataCompare user.
		/// </summary>
		public string SelectedTitle
		{
			get => _selectedTitle;
			set => SetAndNotify(ref _selectedTitle, value);
		}

		/// <summary>
		/// Gets whether the control currently holds off updating the views.
		/// </summary>
		public bool UpdatesHeld => _holdUpdates;

		/// <summary>
		/// Gets whether the user can sync the columns between source and target
		/// </summary>
		public bool CanSyncColumns => (_relayCmdSyncColumns != null);

		/// <summary>
		/// Starts an operational batch.
		/// </summary>
		public bool UpdatesHold()
		{
			// Nested holds are refused rather than counted; only the call that returned true
			// should call UpdatesRelease.
			if (_holdUpdates)
				return false;

			_viewColumnSource.UpdatesHold();

			_holdUpdates  = true;
			// A reset left from an earlier batch is discarded, so only changes made during this
			// batch can clear the sort.
			_delayedReset = false;
			return true;
		}

		/// <summary>
		/// Releases the current operational batch and updates views.
		/// </summary>
		public bool UpdatesRelease()
		{
			if (!_holdUpdates)
				return false;

			_viewColumnSource.UpdatesRelease();

			_holdUpdates = false;
			// Returns true only when the sort was cleared because the table changed during the
			// batch.
			if (_delayedReset)
			{
				_delayedReset = false;
				_viewColumnSort.Clear();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Applies a new selection to the selected columns
		/// </summary>
		public void UpdateSelection(HashSet<uint> columnIDs)
		{
			if (columnIDs == null)
				return;

			// The sort is cleared before the loop, so columns not in the set are dropped from it;
			// each Add inserts at the top, so walking the table from last to first leaves the sort
			// in table order.
			int intIndex = _columnsSource.Count - 1;
			_viewColumnSort.Clear();

			for (; intIndex >= 0; intIndex--)
			{
				Column column = _columnsSource[intIndex];
				if (columnIDs.Contains(column.ID))
					_viewColumnSort.Add(column);
			}
		}

		/// <summary>
		/// Sets the sort rules to this viewmodel.
		/// </summary>
		public void SetFrom(RowSort rowSort)
		{
			// The existing sort is always cleared, so a null rowSort leaves an empty sort.
			_viewColumnSort.Clear();

			if (rowSort != null)
			{
				// Rules are read first to last, but the collection's Add inserts each one at the
				// top, so the order that ends up in the sort comes from how that Add handles items
				// it is given.
				for (int i = 0; i < rowSort.Count; i++)
				{
					RowSortProperty rule = rowSort[i];

					ColumnSortItem view = new ColumnSortItem(rule.Column)
					{
						SortType  = rule.SortType,
						Direction = rule.Direction,
					};

					_viewColumnSort.Add(view);
				}
			}
		}

		/// <summary>Gets the visible columns.</summary>
		public ColumnItemCollection ViewColumnsSource => _viewColumnSource;

		/// <summary>Gets the sort information.</summary>
		public ColumnSortItemCollection ViewColumnsSort => _viewColumnSort;

		/// <summary>Gets the collection of ListEntry pairs of <see cref="TextType"/> and display name for a GUI.</summary>
		public IEnumerable<ListEntry<TextType>> ColumnTypes => _columnTypes;

		/// <summary>
		/// Gets and sets the command used to Sync columns between source and target
		/// </summary>
		public RelayCommand CommandSyncColumns
		{
			get => _relayCmdSyncColumns;
			set { _relayCmdSyncColumns = value; RaisePropertyChanged(nameof(CanSyncColumns)); }
		}

		/// <summary>Gets the command used to add a column to the order by clause.</summary>
		public RelayCommand CommandAddColumn => _relayCmdAddColumn ?? (_relayCmdAddColumn = new RelayCommand(ActionAddColumn, ActionCanAddColumn));

		/// <summary>Gets the command used to remove a column to the order by clause.</summary>
		public RelayCommand CommandRemoveColumn => _relayCmdRemoveColumn ?? (_relayCmdRemoveColumn = new RelayCommand(ActionRemoveColumn, ActionCanRemoveColumn));

		/// <summary>Gets the command used to move the highlighted column up one position in the order by clause.</summary>
		public RelayCommand CommandMoveUp => _relayCmdMoveUp ?? (_relayCmdMoveUp = new RelayCommand(ActionMoveUp, ActionCanMoveUp));

		/// <summary>Gets the command used to move the highlighted column down one position in the order by clause.</summary>
		public RelayCommand CommandMoveDown => _relayCmdMoveDown ?? (_relayCmdMoveDown = new RelayCommand(ActionMoveDown, ActionCanMoveDown));

		private void ActionAddColumn(object objParams)
		{
			// Create a facsimile of source columns because modifying an enumerated set is unwise.
			List<Column> columns = _viewColumnSource.GetSelectedItems().ToList();

			// Events are held so that adding several columns raises one update instead of one per
			// column.
			_viewColumnSort.HoldEvents();

			foreach (Column col in columns)
			{
				_viewColumnSort.Add(col);
				// Add places the column at index 0 or reverses it, so this indexer is used to find
				// it again by reference.
				_viewColumnSort[col].IsSelected = true;
			}

			_viewColumnSort.ReleaseEvents();
		}

		private bool ActionCanAddColumn(object objParam) => _viewColumnSource.SelectedCount > 0;

		private void ActionRemoveColumn(object objParams)
		{
			List<ColumnSortItem> columns = _viewColumnSort.GetSelectedItems().ToList();

			_viewColumnSort.HoldEvents();

			foreach (ColumnSortItem col in columns)
			{
				_viewColumnSort.Remove(col);
				// A removed column is selected again in the source list so it can be added back in
				// one step.
				_viewColumnSource[col.SortColumn].IsSelected = true;
			}

			_viewColumnSort.ReleaseEvents();
		}

		private bool ActionCanRemoveColumn(object objParam) => _viewColumnSort.SelectedCount > 0;

		private void ActionMoveUp(object objParams)
		{
			_viewColumnSort.HoldEvents();

			_viewColumnSort.SelectionMoveUp();

			_viewColumnSort.ReleaseEvents();
		}

		private bool ActionCanMoveUp(object objParam) => _viewColumnSort.SelectionCanMoveUp();

		private void ActionMoveDown(object objParams)
		{
			_viewColumnSort.HoldEvents();

			_viewColumnSort.SelectionMoveDown();

			_viewColumnSort.ReleaseEvents();
		}

		private bool ActionCanMoveDown(object objParam) => _viewColumnSort.SelectionCanMoveDown();

		/// <summary>
		/// Handles the ColumnChange event of the _observableSource control.
		/// Renamed columns refresh their sort entry, removed columns leave the sort,
		/// and removing all columns clears the sort.
		/// </summary>
		private void _observableSource_ColumnChange(IColumnCollection sender, ColumnChangeEventArgs args)
		{
			// While updates are held, any column change only marks the sort for clearing;
			// UpdatesRelease then empties the sort once, instead of applying each change to a
			// table in mid-batch.
			if (_holdUpdates)
			{
				_delayedReset = true;
			}
			else
			{
				switch (args.Change)
				{
					case ColumnChangeType.Changed:
						// The search is by ID, so the sort entry is matched even if another column
						// object now stands at that position; only DisplayName is re-raised, as
						// the entry holds the column itself.
						var sortColumn = _viewColumnSort.Find(col => (col.SortColumn.ID == sender[args.Index].ID));
						sortColumn?.FireChanged();
						break;

					case ColumnChangeType.Removing:
						// The column is read from the sender at args.Index, so this relies on the
						// event being raised before the column leaves the table.
						_viewColumnSort.Remove(sender[args.Index]);
						break;

					case ColumnChangeType.Reseting:
						_viewColumnSort.Clear();
						break;
				}
			}
		}
	}
}
