using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Effects;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using DataApp.Shared.Engine.Helper;
using DataCompare.WPFGUI.Services;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Effects;
using DataCompare.Engine.Actions.Direct.Auto;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView
{
	// The simple grid model for the data source
	public class GridViewModel : TextGridModelSimple
	{
		private IDocumentPanelData _gridView;
		private WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views.View _dataSource;

		// Store grid scheme highlight
		private readonly GridSchemeHighlight _gridSchemeHighlight;

		// Store effects
		private ColumnEditEffect _columnEditEffect;
		private CellEditEffect _cellEditEffect;

		// Constructor
		public GridViewModel()
		{
			// A visual service of another type yields null, and a default highlight scheme is
			// created instead.
			var appVisualService = ApplicationInstance.Current.Services.Locate<IAppVisualService>() as DataCompareAppVisualService;
			_gridSchemeHighlight = appVisualService?.SchemeHighlight ?? GridSchemeHighlight.CreateSchema();

			// Multi-line effects are registered once here and stay for the model's lifetime. Edit
			// effects are added and removed per edit.
			ColumnHeaderEffects.Add(new MultiLineEffectColumn(_gridSchemeHighlight.MultilineTextColor));
			CellEffects.Add(new MultiLineEffectCell(_gridSchemeHighlight.MultilineTextColor));
		}

		// Accessor for the grid view
		public IDocumentPanelData GridView
		{
			get { return _gridView; }
			set
			{
				// Assigning the same grid view again is a no-op, so the current data source is not
				// dropped.
				if (!object.Equals(_gridView, value))
				{
					// New grid view assigned
					// First make sure the data source is no longer available
					if (_gridView != null)
					{
						// Clearing DataSource here unhooks the row and column handlers from the
						// old source before the new grid view is taken over. No data source
						// remains bound to a grid view it never belonged to.
						DataSource = null;
					}
					// Now take over the grid view
					_gridView = value;
				}
			}
		}

		// Accessor for the data source
		public WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views.View DataSource
		{
			get { return _dataSource; }
			set
			{
				if (!object.Equals(_dataSource, value))
				{
					// New data source assigned
					// First detach if needed
					if (_dataSource != null)
					{
						// Handlers must be removed from the old source before the field is
						// replaced. Otherwise the old source keeps this model alive and keeps
						// raising refreshes for data no longer shown.
						_dataSource.Columns.ColumnChange -= new ColumnChangeEventHandler(Columns_ColumnChange);
						_dataSource.Rows.RowChange -= new RowChangeEventHandler(Rows_RowChange);
						_dataSource.Rows.RowBlockChange -= new RowBlockChangeEventHandler(Rows_RowBlockChange);
					}
					// Take over new set
					_dataSource = value;
					if (_dataSource != null)
					{
						// Subscriptions are added only for a non-null source. Assigning null
						// therefore leaves the model with no event hooks and zero rows and
						// columns.
						_dataSource.Columns.ColumnChange += new ColumnChangeEventHandler(Columns_ColumnChange);
						_dataSource.Rows.RowChange += new RowChangeEventHandler(Rows_RowChange);
						_dataSource.Rows.RowBlockChange += new RowBlockChangeEventHandler(Rows_RowBlockChange);
					}

				}
			}
		}

		// Properties returning the size of the grid
		public override int ColumnCount
		{
			get
			{
				if (_dataSource != null)
				{
					return _dataSource.Columns.Count;
				}
				return 0;
			}
		}

		public override int RowCount
		{
			get
			{
				if (_dataSource != null)
				{
					return _dataSource.Rows.Count;
				}
				return 0;
			}
		}

		// Method called when the view gets attached
		public override void AttachView(ITextGridView view)
		{
			base.AttachView(view);
			// Find out UI content details of owner if there is one
			if (_gridView != null)
			{
				_gridView.OnViewAttached();
			}

		}

		// Method called when the view gets detached
		public override void DetachView(ITextGridView view)
		{
			// Call pre close on the outer control
			if (_gridView != null)
			{
				_gridView.OnViewDetaching();
			}

			base.DetachView(view);
		}

		// Method called to reset the view
		public void ResetView()
		{
			// Clear the effects, then detach the grid view and the data source
			ClearAllEffects();
			// The grid view is cleared before the data source. Its setter already nulls the data
			// source when a grid view was set, and the explicit DataSource reset covers the case
			// where none was.
			GridView = null;
			DataSource = null;
		}

		// Method to provide information about the header row cell
		public override void PresentGridHeader(CellPresenterGridHeader presenter)
		{
			if (_dataSource == null)
				return;
			// The eye icon and highlight colour mark a view whose columns differ from its source.
			if (_dataSource.ViewColumns.SourceDifferent)
			{
				presenter.IconImage = "table-column-eye-small";
				presenter.LeftAlign = false;
				presenter.BackgroundColor = _gridSchemeHighlight.ViewHeaderColor;
			}
		}

		// Method to provide information about the header row cell
		public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
		{
			Column column;
			RowSortProperty sortProp;

			if (_dataSource == null)
				return;
			if (_dataSource.Columns.IsIndexInRange(presenter.Column))
			{
				column = _dataSource.Columns[presenter.Column];
				// Get column header name
				presenter.ColumnID = column.ID;
				presenter.ColumnName = column.Name;
				presenter.ToolTipText = presenter.ColumnName;
				presenter.ToolTipVisibility = TooltipVisibilityMode.Always;

				// For non-text types just right-align the header
				if (column.ColumnType != TextType.Text)
				{
					presenter.LeftAlign = false;
				}

				// Check if this column is defined for sorting
				sortProp = _dataSource.Rows.Sort[column];
				// Columns without a sort entry get no sort arrow. Other directions than ascending
				// and descending also show none.
				if (sortProp != null)
				{
					switch (sortProp.Direction)
					{
						case SortDirection.Ascending:
							presenter.SortImage = "triangle-up-filled-small";
							break;
						case SortDirection.Descending:
							presenter.SortImage = "triangle-down-filled-small";
							break;
					}
				}
				// During a measurement pass the caller only needs text and size, so the remaining
				// presentation work is skipped.
				if (CellStateHelper.IsMeasurement(presenter.CellStatus))
				{
					return;
				}
			}
		}

		// Method to provide information about the header row cell
		public override void PresentRowHeader(CellPresenterRowHeader presenter)
		{
			Row row;
			int rowIndex;

			if (_dataSource == null)
				return;
			// A measurement pass only sizes the header column, so it gets a placeholder of zeros
			// instead of a real row number.
			if (CellStateHelper.IsMeasurement(presenter.CellStatus))
			{
				// The grid needs information to calculate the column width as the widest content
				// We tell it the row count number as string
				if (_dataSource.Source.Rows.Count > 0)
				{
					// for null table this will not be called because RowCount return 0
					// For none empty row set we use the last row index as string as the widest number
					var len = Math.Max((int)Math.Floor(Math.Log10(_dataSource.Source.Rows.Count + RowNumberOffset)) + 1, 3);
					// Width example: 1234 source rows plus RowNumberOffset 1 gives
					// floor(log10(1235)) + 1 = 4 zeros. The minimum is three digits, so the header
					// width stays steady for small tables.
					presenter.RowName = new string('0', len);
				}
				else
				{
					presenter.RowName = "000";
				}
				// For manual view add also a tooltip
				if (_dataSource is WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views.ViewManual && _dataSource.Rows.IsIndexInRange(presenter.Row))
				{
					presenter.ToolTipText = $"Row: {presenter.Row + RowNumberOffset}";
					presenter.ToolTipVisibility = TooltipVisibilityMode.OnlyWhenTrimmed;
				}
			}
			else
			{
				// The grid needs a full content display
				// We set or indicate the value to use the row name
				if (_dataSource.Rows.IsIndexInRange(presenter.Row))
				{
					row = _dataSource.Rows[presenter.Row];
					rowIndex = presenter.Row;
					// for ViewManual we need add color for different rows
					// and we also need remap to row index to the source data
					if (_dataSource is WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views.ViewManual)
					{
						// For a manual view the displayed position differs from the source
						// position, so the row number shown is the row's index in the source rows
						// rather than its index in the view.
						rowIndex = _dataSource.Source.Rows.GetIndex(row);
						// This row has changed or moved, so highlight it
						presenter.TextColor = _gridSchemeHighlight.MultilineTextColor;
					}

					// Anyway store the row ID, to enable row and row ID based action function and store row name
					presenter.RowID = row.ID;
					presenter.RowName = (rowIndex + RowNumberOffset).ToString();
				}
			}
		}

		// Method to provide information about a cell based on the Grid event call
		public override void PresentCell(CellPresenterCellText presenter)
		{
			Row row;
			Column column;
			int rowIndex = presenter.Row;
			int columnIndex = presenter.Column;
			
			if (_dataSource == null)
				return;
			if (_dataSource.Columns.IsIndexInRange(columnIndex) && _dataSource.Rows.IsIndexInRange(rowIndex))
			{
				// Retrieve the row and column for this cell call
				row = _dataSource.Rows[rowIndex];
				column = _dataSource.Columns[columnIndex];

				// store IDs for action routing
				presenter.ColumnID = column.ID;
				presenter.RowID = row.ID;

				// Return the cell presenter text
				presenter.CellText = row[column];
				// Adjust the tooltip to the presenter text
				presenter.ToolTipText = presenter.CellText;
				presenter.ToolTipVisibility = TooltipVisibilityMode.Always;

				// Non text colmns are right aligned
				if (column.ColumnType != TextType.Text)
				{
					presenter.LeftAlign = false;
				}

				// Stop here if in preparation
				if (CellStateHelper.IsMeasurement(presenter.CellStatus))
				{
					return;
				}
				// Highlight if linked
				if (!string.IsNullOrEmpty(presenter.CellText))
				{
					// When a link is found, its URI becomes the click parameter. HandleCommand
					// later receives it as commandParameter and sends an open-link message only if
					// it is a string.
					var uri = ContentHelper.CheckForLink(presenter.CellText);
					if (uri != null)
					{
						presenter.ClickParameter = uri;
					}
				}
			}
		}

		// Methods supporting edit operations in a descendant model
		public override string BeginColumnEdit(ITextGridView view, int column)
		{
			if (_dataSource == null)
				return string.Empty;

			if (!_dataSource.ContainsColumn(column))
				return string.Empty;

			string contentText = _dataSource.Columns[column]?.Name;
			// A null or empty column name is returned as an empty string, so the editor always
			// starts with non-null text.
			contentText = string.IsNullOrEmpty(contentText) ? string.Empty : contentText;

			var effect = new ColumnEditEffect(this);
			// The edit effect is registered before its text is set. EditingValueChanged updates
			// this same instance through the stored field.
			ColumnHeaderEffects.Add(effect);
			_columnEditEffect = effect;

			_columnEditEffect.SelectText = contentText;
			return contentText;
		}

		public override void CancelColumnEdit(ITextGridView view, int column)
		{
			// Removing by type drops every column edit effect, not just the one stored in the
			// field.
			ColumnHeaderEffects.Remove<ColumnEditEffect>();
			_columnEditEffect = null;
			InvalidateAll();
		}

		public override void CommitColumnEdit(ITextGridView view, int column, string value)
		{
			ColumnHeaderEffects.Remove<ColumnEditEffect>();
			_columnEditEffect = null;

			if (_dataSource == null)
				return;

			if (!_dataSource.ContainsColumn(column))
				return;

			CmdActionEditColumnCommit actionEditColumnCommit = new CmdActionEditColumnCommit()
			{
				UpdateValue = value,
			};
			// This only runs when the column exists. The commit carries just the new value, and
			// the page resolves which column is being edited.
			_gridView?.DocumentPage?.ProcessCommandAction(actionEditColumnCommit, null);
		}

		public override string BeginCellEdit(ITextGridView view, int row, int column)
		{
			if (_dataSource == null)
				return string.Empty;

			if (!_dataSource.ContainsCell(row, column))
				return string.Empty;


			string contentText = _dataSource[row, column];
			contentText = string.IsNullOrEmpty(contentText) ? string.Empty : contentText;

			var effect = new CellEditEffect(this);
			CellEffects.Add(effect);
			_cellEditEffect = effect;

			_cellEditEffect.SelectText = contentText;
			return contentText;

		}

		public override void CancelCellEdit(ITextGridView view, int row, int column)
		{
			// Remove the edit effect
			CellEffects.Remove<CellEditEffect>();
			_cellEditEffect = null;

			// Invalidate the grid to be updated
			InvalidateAll();
		}

		public override void CommitCellEdit(ITextGridView view, int row, int column, string value)
		{
			// Remove the edit effect
			CellEffects.Remove<CellEditEffect>();
			_cellEditEffect = null;

			if (_dataSource == null)
				return;

			// A cell commit is dropped when the page container has no current comparison, and the
			// typed value is discarded.
			if (_gridView?.PageContainer?.CompareCurrent == null)
				return;

			if (!_dataSource.ContainsCell(row, column))
				return;

			CmdActionEditCellCommit actionEditCellCommit = new CmdActionEditCellCommit();
			// The value travels as the command parameter rather than inside the action object,
			// unlike the column commit.
			_gridView?.DocumentPage?.ProcessCommandAction(actionEditCellCommit, value);
		}

		public override void EditingValueChanged(ITextGridView view)
		{
			// Get effect object and update text
			if (_columnEditEffect != null)
			{
				_columnEditEffect.SelectText = view.EditingCellValue;
			}

			if (_cellEditEffect != null)
			{
				_cellEditEffect.SelectText = view.EditingCellValue;
			}
		}

		// An action performed by the user in the grid
		public override void HandleCommand(ITextGridView view, CommandAction commandAction, Cell address, object commandParameter, ref bool handled)
		{
			// Request sorting, when the user has double clicked the column header name
			if (commandAction.HasFlag(CommandAction.DoubleClick) && address.IsColumnHead)
			{
				var actionSortView = new CmdActionSortView()
				{
					ColumnIndex = address.Column,
					AddColumn = commandAction.HasFlag(CommandAction.Shift), // shift key is used flag
				};
				_gridView?.DocumentPage?.ProcessCommandAction(actionSortView, null);
				handled = true;
			}

			// Request hyperlink activation
			// we support link load only from cell for now
			if (commandAction == CommandAction.Click && address.IsCell)
			{
				if (commandParameter is string link)
				{
					ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(link));
					handled = true;
				}
			}
		}

		#region EventHandler

		// Called when the column collection changes
		private void Columns_ColumnChange(IColumnCollection sender, ColumnChangeEventArgs e)
		{
			switch (e.Change)
			{
				// Every listed column change can alter how cells look, so the whole grid is
				// refreshed. Change types not listed are ignored.
				case ColumnChangeType.Added:
				case ColumnChangeType.Removed:
				case ColumnChangeType.Changed:
					// A change in the column can influence the cell display,
					// hence we invalidate the full set
					NotifyRefresh();
					break;
			}
		}

		// Called when the row collection changes
		private void Rows_RowChange(IRowCollection sender, RowChangeEventArgs e)
		{
			switch (e.Change)
			{
				// Any listed row change, including removal and moves, goes through
				// NotifyAddedRows, which refreshes the row set.
				case RowChangeType.Added:
				case RowChangeType.Removed:
					NotifyAddedRows();
					break;
			}
		}

		private void Rows_RowBlockChange(IRowCollection sender, RowBlockChangeEventArgs e)
		{
			// Only block additions trigger a refresh. Other block change types are ignored here.
			if (e.Change == RowBlockChangeType.Removed)
			{
				NotifyAddedRows();
			}
		}

		#endregion
	}
}
