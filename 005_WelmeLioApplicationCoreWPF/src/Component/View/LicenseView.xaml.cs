/*
 * Code-behind that builds the license control's XAML content and offers its DataContext as a
 * LicenseViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Component.View
{
    /// <summary>
    /// Interaction logic for LicenseView.xaml
    /// </summary>
    public partial class LicenseView : UserControl
    {
        public LicenseView()
        {
            InitializeComponent();
        }

        public ViewModel.LicenseViewModel ViewModel
        {
            get
            {
                // Explicit cast: null yields null, and any other type throws InvalidCastException.
                return (ViewModel.LicenseViewModel) this.DataContext;
            }
        }

    }
}
