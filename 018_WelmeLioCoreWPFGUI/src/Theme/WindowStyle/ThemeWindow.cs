using System.Windows;

namespace WelmeLio.Core.WPFGUI.Theme.WindowStyle
{
    /// <summary>
    /// Base window of the themed dialogs and main windows.
    /// </summary>
    public class ThemeWindow : Window
    {
        /// <summary>
        /// Closes the window. A result is given to a modal window as its DialogResult (which closes
        /// it); null keeps the result already set.
        /// </summary>
        public void Close(bool? dialogResult)
        {
            if (dialogResult.HasValue)
            {
                DialogResult = dialogResult;
            }
            else
            {
                Close();
            }
        }
    }
}
