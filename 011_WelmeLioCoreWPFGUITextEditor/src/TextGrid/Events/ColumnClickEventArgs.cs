/*
 * Carries a clicked column index, its grid, and a Handled flag.
 */
using System;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events
{
    public class ColumnClickEventArgs: EventArgs
    {
        public int Column;
        public TextGridControl Grid;
        public bool Handled;
    }
}
