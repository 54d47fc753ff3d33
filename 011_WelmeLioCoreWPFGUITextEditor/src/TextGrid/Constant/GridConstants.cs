using System;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant
{
    /// <summary>
    /// How a cell is being asked for: its display flags, or Measurement when only its size matters.
    /// </summary>
    [Flags]
    public enum CellState
    {
        None = 0,
        Selected = 1,
        Current = 2,
        Hover = 4,
        Measurement = 8
    }

    /// <summary>
    /// What a cell segment shows.
    /// </summary>
    public enum CellSegmentType
    {
        Text,
        Image
    }

    /// <summary>
    /// How row heights follow their content: fixed, one line, the text's own lines, or wrapped lines.
    /// </summary>
    public enum LineSizeMode
    {
        None,
        Single,
        Multi,
        Wrap
    }

    public enum TooltipVisibilityMode
    {
        Always,
        OnlyWhenTrimmed
    }

    public enum MouseHoverBehaviours
    {
        HideWhenMouseOut,
        ShowAllWhenMouseOut
    }

    public enum CellDecoration
    {
        None,
        StrikeOutHorizontal
    }

    /// <summary>
    /// A user action on the grid with the modifier keys held during it.
    /// </summary>
    [Flags]
    public enum CommandAction
    {
        Click = 1,
        DoubleClick = 2,
        Shift = 0x100,
        Control = 0x200,
        Alt = 0x400
    }
}
