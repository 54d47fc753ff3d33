/*
 * Reports a selection change and whether the user caused it.
 */
using System;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Events
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public bool IsInvokedByUser;
    }
}
