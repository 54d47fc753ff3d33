/*
 * Code-behind for the message panel user control; it only loads its XAML, and its Loaded handler
 * does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.ApplicationCore.WPF.Banner
{
    /// <summary>
    /// Interaction logic for MessagePanel.xaml
    /// </summary>
    public partial class MessagePanel : UserControl
    {
        public MessagePanel() {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
