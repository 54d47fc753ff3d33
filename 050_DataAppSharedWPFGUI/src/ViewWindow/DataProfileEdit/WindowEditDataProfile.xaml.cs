using System.Windows;

namespace DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit
{
    /// <summary>
    /// The window of WindowEditDataProfileModel.
    /// </summary>
    public partial class WindowEditDataProfile : Window
    {
        public WindowEditDataProfile()
        {
            InitializeComponent();
        }
    }
}
