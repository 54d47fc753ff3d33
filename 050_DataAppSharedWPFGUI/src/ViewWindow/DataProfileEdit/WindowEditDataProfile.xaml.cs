/*
 * Code-behind of the profile edit window; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;

namespace DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit
{
    /// <summary>
    /// The window of WindowEditDataProfileModel.
    /// </summary>
    public partial class WindowEditDataProfile : ThemeWindow
    {
        public WindowEditDataProfile()
        {
            InitializeComponent();
        }
    }
}
