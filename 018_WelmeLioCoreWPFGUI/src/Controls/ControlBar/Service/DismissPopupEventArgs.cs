using System.Windows;

namespace WelmeLio.Core.WPFGUI.Controls.ControlBar.Service
{
    /// <summary>
    /// Data for a request to dismiss an open popup.
    /// </summary>
    public class DismissPopupEventArgs : RoutedEventArgs
    {
        public DismissPopupEventArgs(DismissPopupMode dismissMode)
        {
            DismissMode = dismissMode;
        }

        public DismissPopupMode DismissMode { get; }
    }
}
