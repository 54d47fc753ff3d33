using System.Windows.Controls;
using System.Windows.Input;
using DataCompare.Engine.Actions.Constant;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Compare
{
    /// <summary>
    /// The view of a compare page: the left and right documents side by side, with the activity
    /// panels below. The side holding the keyboard focus is the one commands work on.
    /// </summary>
    public partial class PageCompare : UserControl
    {
        public PageCompare()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is unset or of another type.
        /// </summary>
        public PageCompareModel ViewModel => DataContext as PageCompareModel;

        private void PanelLeft_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.CurrentSide = DocumentSide.Left;
        }

        private void PanelRight_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.CurrentSide = DocumentSide.Right;
        }
    }
}
