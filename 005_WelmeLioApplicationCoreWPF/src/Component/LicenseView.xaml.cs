/*
 * Displays a License through the LicenseViewModel held in DataContext: each change to the License
 * dependency property, whether set in code or by binding, is copied into ViewModel.License.
 */
using WelmeLio.ApplicationCore.Boot.Product;
using WelmeLio.ApplicationCore.WPF.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Component {
    /// <summary>
    ///     Interaction logic for LicenseView.xaml
    /// </summary>
    public partial class LicenseView:UserControl {
        public static readonly DependencyProperty LicenseProperty = DependencyProperty.Register( "License", typeof( License ), typeof( LicenseView ), new PropertyMetadata( OnLicenseChanged ) );

        public LicenseView() {
            InitializeComponent();
        }

        public LicenseViewModel ViewModel {
            get { return (LicenseViewModel)DataContext; }
        }

        public License License {
            get { return (License)GetValue( LicenseProperty ); }
            set { SetValue( LicenseProperty, value ); }
        }

        /// <summary>
        /// DataContext must be a LicenseViewModel when License changes, because any other non-null
        /// value makes the cast in ViewModel throw and a null one fails on the assignment. A new
        /// value that is not a License reaches the view model as null.
        /// </summary>
        private static void OnLicenseChanged( DependencyObject o, DependencyPropertyChangedEventArgs e ) {
            var l = o as LicenseView;
            if ( l != null ) {
                l.ViewModel.License = e.NewValue as License;
            }
        }
    }
}
