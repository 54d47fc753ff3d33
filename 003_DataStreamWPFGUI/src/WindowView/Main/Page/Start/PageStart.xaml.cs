/*
 * Code-behind for the start page: it builds its XAML controls and exposes the DataContext as a
 * PageStartModel, or null otherwise.
 */
using System.Windows.Controls;

namespace DataStream.WPFGUI.WindowView.Main.Page.Start
{
    /// <summary>
    /// Interaction logic for PageStart.xaml
    /// </summary>
    public partial class PageStart : UserControl
    {
        public PageStart()
        {
            InitializeComponent();
        }

        public PageStartModel ViewModel => DataContext as PageStartModel;
    }
}
