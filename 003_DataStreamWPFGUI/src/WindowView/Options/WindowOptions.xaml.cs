using System.Windows;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;

namespace DataStream.WPFGUI.WindowView.Options
{
    /// <summary>
    /// Interaction logic for WindowOptions.xaml
    /// </summary>
    public partial class WindowOptions : ThemeWindow
    {
        public WindowOptions()
        {
            InitializeComponent();
        }

        public WindowOptionsModel ViewModel => DataContext as WindowOptionsModel;

        /// <summary>
        /// OK writes the values to the settings and answers true; Cancel leaves them.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.SaveSettings();
            DialogResult = true;
        }
    }
}
