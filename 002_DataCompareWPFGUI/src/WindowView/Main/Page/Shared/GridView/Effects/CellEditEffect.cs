/*
 * A cell effect that, for text cells inside the grid's current selection bounds, replaces the
 * shown text with one shared string and sets italic. Changing that string invalidates the whole
 * grid.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using System;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Effects
{
    public class CellEditEffect : ICellPresentEffect
    {
        readonly GridViewModel _gridModel;
        string _selectText = string.Empty;

        public CellEditEffect(GridViewModel gridModel)
        {
            _gridModel = gridModel;
        }

        public string SelectText
        {
            get => _selectText;
            set
            {
                // Equal values skip the grid-wide invalidation, so assigning the same text
                // repeatedly does no work.
                if (!Equals(_selectText, value))
                {
                    _selectText = value;

                    _gridModel.InvalidateAll();
                }
            }
        }

        public void Apply(ICellPresenter cellPresenter)
        {
            // Only text-cell presenters are changed. Headers and other presenter kinds pass
            // through untouched.
            if (cellPresenter is CellPresenterCellText cellPresenterCellText)
            {
                if (_gridModel.GridView.Selection.Bounds.Contains(cellPresenter.Column, cellPresenter.Row))
                {
                    cellPresenterCellText.CellText = _selectText;
                    cellPresenterCellText.IsItalic = true;
                }
            }
        }
    }
}
