/*
 * Code-behind for a banner control that shows its host window's icon and detaches from the
 * application mediator when it is unloaded.
 */
using WelmeLio.ApplicationCore.WPF.Banner.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Banner.View
{
    /// <summary>
    /// Interaction logic for PanelBannerLite.xaml
    /// </summary>
    public partial class PanelBannerLite : UserControl
    {
        public PanelBannerLite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext, so it throws if another type is bound and returns null when nothing
        /// is bound.
        /// </summary>
        public PanelBannerLiteViewModel ViewModel => (PanelBannerLiteViewModel)DataContext;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);

            if (parentWindow !=null)
            {
                imgAppIcon.Source = parentWindow.Icon;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ZoneApplication.Current.Mediator.UnRegister(this);
        }
    }
}
