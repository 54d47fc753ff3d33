/*
 * Lets the user edit a View's row sort in a modal dialog and applies the result, keeping the
 * previous sort and row order so the change can be undone. Undo and Redo each save the current
 * sort and order before restoring the other saved pair, so the two alternate.
 */
using System.Windows.Forms;

using WelmeLio.Core.DynamicTable.GUI.Dialogs;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Forms.CommandStructure.Extension;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Collections.IDCollection;
using View = WelmeLio.Core.DynamicTable.ReportSource.Views.View;




namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdSortEdit : ICommandUndo
	{
		ICellSelectionContainer _vwTarget;
		View _viewUpdate;

		IDIndexStatic64<Row> _indexUndo;
		RowSort _rsUndo;
		IDIndexStatic64<Row> _indexRedo;
		RowSort _rsRedo;

		CmdSortEdit()
		{
		}

		public bool Execute(ITarget target, params object[] aobjParams)
		{
			// Parameter 0, false by default, puts the column last clicked at the top of the sort,
			// ascending, before the dialog opens.
			var bAddEditColumn = aobjParams.GetParameterAt(0, false);
			_vwTarget = (ICellSelectionContainer)target.Control;
			_viewUpdate = _vwTarget.DataSource as View;
			if (_viewUpdate != null)
			{
				var frmTopLevel = Shared.FindForm(_vwTarget);
				using (var form = new Form_SortEdit())
				{
					var sEdit = new RowSortEditable(_viewUpdate.Rows.Sort);
					var bCaptureFullRowOrder = _viewUpdate is ViewTable;
					if (bAddEditColumn)
						sEdit.AddTop(_viewUpdate.Columns[_vwTarget.LastColumnIndexHit], RowSort.Direction.Ascending);
					if (frmTopLevel != null)
						form.Icon = frmTopLevel.Icon;
					form.Columns = _viewUpdate.Columns;
					form.Sort = sEdit;
					if (form.ShowDialog(frmTopLevel) == DialogResult.OK)
					{
						var sort = new RowSort(form.Sort);
						if (sort != _viewUpdate.Rows.Sort)
						{
							// Only a ViewTable with a non-empty new sort saves an undo record, and
							// Execute returns true only when that record exists.
							if (bCaptureFullRowOrder && !sort.IsEmpty())
							{
								this._rsUndo = _viewUpdate.Rows.Sort.Clone();
								this._indexUndo = _viewUpdate.Rows.GetRowOrder();
							}
							_viewUpdate.Rows.Sort = sort;

							// On other views, clearing the sort also restores the rows' original
							// order, without an undo record.
							if (!bCaptureFullRowOrder && sort.IsEmpty())
							{
								_viewUpdate.Rows.ApplyOrigionalRowOrder();
							}
						}
					}
				}
				// Focus goes back to the top-level form after the dialog closes, whether or not
				// the user confirmed it.
				if (frmTopLevel != null)
					frmTopLevel.Activate();
			}
			return _indexUndo != null;
		}

		public void Undo()
		{
			if (this._indexUndo != null)
			{
				this._rsRedo = _viewUpdate.Rows.Sort.Clone();
				this._indexRedo = _viewUpdate.Rows.GetRowOrder();
				_viewUpdate.Rows.ApplyRowOrder(this._indexUndo, _rsUndo);
				this._indexUndo = null;
			}
		}

		public void Redo()
		{
			if (this._indexRedo != null)
			{
				this._rsUndo = _viewUpdate.Rows.Sort.Clone();
				this._indexUndo = _viewUpdate.Rows.GetRowOrder();
				_viewUpdate.Rows.ApplyRowOrder(this._indexRedo, _rsRedo);
				this._indexRedo = null;
			}
		}
	}
}
