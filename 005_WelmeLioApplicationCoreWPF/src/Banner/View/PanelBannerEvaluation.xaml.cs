/*
 * Copies the hosting window's icon into the banner's image when the control is loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Banner.View {
    /// <summary>Interaction logic for PanelBannerEvaluation.xaml</summary>
    public partial class PanelBannerEvaluation : UserControl {
        public PanelBannerEvaluation() {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // GetWindow returns null when the control is not inside a Window, and the icon is then
            // left unset.
            Window thisWin = Window.GetWindow(this);
            if (thisWin != null) {
                this.imgAppIcon.Source = thisWin.Icon;
            }
        }
    }
}
