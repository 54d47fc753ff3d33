using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Banner.View
{
    /// <summary>
    /// Interaction logic for PanelBannerBeta.xaml
    /// </summary>
    public partial class PanelBannerBeta : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PanelBannerBeta"/> class.
        /// </summary>
        public PanelBannerBeta()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded, not the constructor: the control has no parent window until it is in the visual
        /// tree, so GetWindow would return null earlier.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window appIcon = Window.GetWindow(this);
            // Null when not hosted in a Window, such as in a Popup or designer; the image then
            // stays empty.
            if (appIcon != null)
            {
                imgAppIcon.Source = appIcon.Icon;
            }
        }
    }
}
