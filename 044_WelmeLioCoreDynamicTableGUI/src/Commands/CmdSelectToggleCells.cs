/*
 * Switches a grid selection between whole columns or rows and an equivalent block of cells. A
 * column selection becomes a cell block spanning every row of those columns, and a selection that
 * IsCellColumns reports becomes a column selection with the same left column and width; rows work
 * the same way. Execute handles columns first, then reads the selection again for rows.
 * GetCommandState enables the command only for a View data source with one of these four selection
 * shapes.
 */
using System;
using System.Linq;

// Command Structure
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.GUI.Dialogs;

// Report Source
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.Capture;

// Styles
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands
{
	public class CmdSelectToggleCells : ICommand
	{
		private CmdSelectToggleCells() { }

		#region ICommand Members
        public bool Execute(ITarget target, object[] aobjParams)
		{
            // Hard cast: the command is executable only for an ICellSelectionContainer, but
            // calling Execute on any other control throws.
            ICellSelectionContainer csc = (ICellSelectionContainer)target.Control;

            // Without a View source there are no row and column counts to span, so false is
            // returned and the selection is left as it is.
            View vt = csc.DataSource as View;
            if (vt != null)
            {
                if (csc.Selection.IsColumns())
                {
                    // Rows 0 to the row count, between the selected left and right columns:
                    // columns 2–4 on a 100-row view give CellRect(0, 100, 2, 4).
                    CellRect crTemp = new CellRect(0, vt.Rows.Count, csc.Selection.Bounds.LeftColumn, csc.Selection.Bounds.RightColumn);
                    csc.SelectCells(crTemp);
                }
                else if (csc.Selection.IsCellColumns())
                {
                    // SelectColumns takes a start column and a count (Width), unlike CellRect
                    // above, which takes left and right bounds.
                    csc.SelectColumns(csc.Selection.Bounds.LeftColumn, csc.Selection.Bounds.Width);
                }

                // This reads csc.Selection again, so it sees whatever the column branch just
                // selected, not the selection the command started with.
                if (csc.Selection.IsRows())
                {
                    // Mirrors the column case: the selected rows across columns 0 to the column
                    // count.
                    CellRect crTemp = new CellRect(csc.Selection.Bounds.TopRow, csc.Selection.Bounds.BottomRow, 0, vt.Columns.Count);
                    csc.SelectCells(crTemp);
                }
                else if (csc.Selection.IsCellRows())
                {
                    csc.SelectRows(csc.Selection.Bounds.TopRow, csc.Selection.Bounds.Height);
                }

                return true;
            }
            return false;
		}
		#endregion

		public static CommandState GetCommandState(ITarget target)
		{
			ICellSelectionContainer control = target.Control as ICellSelectionContainer;

			View vt = control != null ? control.DataSource as View : null;
			if(vt != null)
			{
				if(control.Selection.IsColumns() || control.Selection.IsCellColumns() || control.Selection.IsRows() || control.Selection.IsCellRows())
				{
					return CommandState.Executable;
				}
			}
			
			return CommandState.None;
		}
	}
}
