using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Banner
{
    /// <summary>
    /// Interaction logic for PanelBannerEval.xaml
    /// </summary>
    public partial class PanelBannerEval : UserControl
    {
        public PanelBannerEval() {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // find the window that this control is owned by
            Window parentWindow = Window.GetWindow(this);

            // GetWindow returns null when the control is not hosted in a window, such as in a
            // designer, so the icon is left unset.
            if( parentWindow != null ) {
                imgAppIcon.Source = parentWindow.Icon;
            }
        }
    }
}
