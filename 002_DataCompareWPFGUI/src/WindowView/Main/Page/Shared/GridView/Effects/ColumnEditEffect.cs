/*
 * Replaces the header text of the columns inside the grid's selection bounds with the text being
 * typed, and sets them italic. Setting SelectText to a new value redraws the whole grid, so each
 * header passes through Apply again.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Effects
{
    /// <summary>
    /// While a column name is edited, shows the text being typed in the headers of the selected
    /// columns, in italics.
    /// </summary>
    public class ColumnEditEffect : ICellPresentEffect
    {
        readonly GridViewModel _gridModel;
        string _selectText = string.Empty;

        public ColumnEditEffect(GridViewModel gridModel)
        {
            _gridModel = gridModel;
        }

        public string SelectText
        {
            get => _selectText;
            set
            {
                if (!Equals(_selectText, value))
                {
                    _selectText = value;
                    // The whole grid is redrawn because the new text appears on every selected
                    // column header, not just one.
                    _gridModel.InvalidateAll();
                }
            }
        }

        public void Apply(ICellPresenter cellPresenter)
        {
            if (cellPresenter is CellPresenterColumnHeader columnHeader)
            {
                var bounds = _gridModel.GridView.Selection.Bounds;
                // Both ends are inclusive: with LeftColumn 2 and RightColumn 4, headers 2, 3 and 4
                // take the text.
                if (cellPresenter.Column >= bounds.LeftColumn && cellPresenter.Column <= bounds.RightColumn)
                {
                    columnHeader.ColumnName = _selectText;
                    columnHeader.IsItalic = true;
                }
            }
        }
    }
}
