using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// What the grid shows for one cell or header: its state, colours, tool tip and segments.
    /// </summary>
    public interface ICellPresenter
    {
        int Column { get; }
        uint ColumnID { get; }
        int Row { get; }
        CellState CellStatus { get; }
        Color? BackgroundColor { get; }
        string ToolTipText { get; }
        TooltipVisibilityMode ToolTipVisibility { get; }

        /// <summary>
        /// How many of the last segments are drawn from the right edge.
        /// </summary>
        int RightAlignBlockCount { get; }

        int BlockCount { get; }

        ICellPresenterSegment GetBlock(int blockIndex);
    }

    /// <summary>
    /// One run of a cell: text or an image, with its look and the command it carries.
    /// </summary>
    public interface ICellPresenterSegment
    {
        CellSegmentType BlockType { get; }
        Color? FontColor { get; }
        bool IsItalic { get; }
        string TextData { get; }
        object ImageSource { get; }
        float ImageWidth { get; }
        float ImageHeight { get; }
        MouseHoverBehaviours MouseHoverBehaviour { get; }
        object CommandParameter { get; }
        string ToolTip { get; }
    }

    /// <summary>
    /// Changes a presenter after the model has filled it (colours for multi-line text, edit marks and the like).
    /// </summary>
    public interface ICellPresentEffect
    {
        void Apply(ICellPresenter cellPresenter);
    }
}
