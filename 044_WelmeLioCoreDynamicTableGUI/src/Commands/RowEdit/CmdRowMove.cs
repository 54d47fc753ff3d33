/*
 * Base for commands that move the selected whole rows of a View by a vertical step chosen through
 * Movement in each subclass constructor. Execute turns the selection into a block, computes a row
 * offset, moves the block with Rows.MoveBlock, and then reselects and scrolls to the moved rows.
 * It keeps no EditCapture: Undo and Redo call MoveBlock again on the stored block with the negated
 * or original offset, so _viewUpdate and _intOffset must stay valid between calls. Execute returns
 * true only for a ViewTable.
 */
using static WelmeLio.Core.DynamicTable.GUI.Commands.Shared;
using WelmeLio.Core.DynamicTable.Grid.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource.Shared;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.DynamicTable.GUI.Commands.RowEdit
{
    public abstract class CmdRowMove : ICommandUndo, ICommandPersist
    {
        ICellSelectionContainer _cscSource;
        /// <summary>
        /// Kept so Undo and Redo, which get no target, can act on the same view.
        /// </summary>
        ReportSource.Views.View _viewUpdate;
        /// <summary>
        /// Holds the requested offset, then, on success, the distance the block actually moved.
        /// </summary>
        int _intOffset;

        MovementVirtical _movement = MovementVirtical.Down;
        BlockRef _ecUndo;
        BlockRef _ecRedo;

        protected CmdRowMove()
        {
        }

        protected MovementVirtical Movement
        {
            get { return _movement; }
            set { _movement = value; }
        }

        public bool Execute(ITarget target, object[] aobjParams)
        {
            _cscSource = (ICellSelectionContainer)target.Control;
            _viewUpdate = _cscSource.DataSource as ReportSource.Views.View;

            if (_viewUpdate != null
            && _cscSource.Selection.IsRows())
            {
                ReportSource.Shared.BlockRef block = new ReportSource.Shared.BlockRef(
                    _cscSource.Selection.Bounds.TopRow, _cscSource.Selection.Bounds.Height);

                switch (_movement)
                {
                    case MovementVirtical.Top:
                        // Example: rows 5 to 7 selected gives offset -5, aiming the block at row
                        // 0.
                        _intOffset = _cscSource.Selection.Bounds.TopRow * -1;
                        break;
                    case MovementVirtical.Up:
                        _intOffset = -1;
                        break;
                    case MovementVirtical.Down:
                        _intOffset = 1;
                        break;
                    case MovementVirtical.Bottom:
                        // Example: 10 rows with rows 5 to 7 selected gives 10 - 7 = 3; Undo later
                        // uses the distance recomputed from MoveBlock's result, not this value.
                        _intOffset = _viewUpdate.Rows.Count - _cscSource.Selection.Bounds.BottomRow;
                        break;
                }

                // MoveBlock returns the block at its new position; a null result ends Execute with
                // false.
                _ecUndo = _viewUpdate.Rows.MoveBlock(block, _intOffset);
                if (_ecUndo != null)
                {

                    _cscSource.SelectRows(_ecUndo.Index, _ecUndo.Count);

                    // Scrolls to the leading edge of the moved block: its first row when moving
                    // up, its last row otherwise.
                    if (_intOffset < 0)
                        _cscSource.GotoRow(_ecUndo.Index);
                    else
                        _cscSource.GotoRow(_ecUndo.Index + _ecUndo.Count - 1);

                    if (_viewUpdate is ViewTable)
                    {
                        // Replaces the requested offset with the real distance between the new and
                        // old index so Undo moves the block back exactly. Example: a block at row
                        // 5 that lands at row 7 stores 2.
                        _intOffset = _ecUndo.Index - block.Index;
                        return true;
                    }
                }
            }
            return false;
        }

        public void Undo()
        {
            if (_ecUndo != null)
            {
                // Moves the block back by the negated offset; the block returned here is what Redo
                // moves forward again.
                _ecRedo = _viewUpdate.Rows.MoveBlock(_ecUndo, _intOffset * -1);
                _ecUndo = null;
            }
        }

        public void Redo()
        {
            if (_ecRedo != null)
            {
                _ecUndo = _viewUpdate.Rows.MoveBlock(_ecRedo, _intOffset);
                _ecRedo = null;
            }
        }
    }
}
