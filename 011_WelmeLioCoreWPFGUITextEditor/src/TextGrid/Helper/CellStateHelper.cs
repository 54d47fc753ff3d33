/*
 * Extension methods that each test one flag of a CellState value. Each masks the value with its
 * flag and checks for a nonzero result, so other flags set alongside do not change the answer.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper
{
    public static class CellStateHelper
    {
        #region Methods
        public static bool IsSelected(this CellState cellState)
        {
            return (cellState & CellState.Selected) != 0;
        }
        public static bool IsCurrent(this CellState cellState)
        {
            return (cellState & CellState.Current) != 0;
        }
        public static bool IsHover(this CellState cellState)
        {
            return (cellState & CellState.Hover) != 0;
        }
        public static bool IsMeasurement(this CellState cellState)
        {
            return (cellState & CellState.Measurement) != 0;
        }
        #endregion
    }

}
