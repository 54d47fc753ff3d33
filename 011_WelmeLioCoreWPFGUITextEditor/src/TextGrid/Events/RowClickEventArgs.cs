/*
 * Carries a clicked row index, its grid, and a Handled flag.
 */
using System;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events
{
    public class RowClickEventArgs : EventArgs
    {
        public int Row;
        public TextGridControl Grid;
        public bool Handled;
    }
}
