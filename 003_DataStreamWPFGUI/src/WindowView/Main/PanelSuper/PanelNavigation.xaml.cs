/*
 * Code-behind for the navigation panel: it builds its XAML controls and exposes the DataContext as
 * a PanelNavigationModel, or null otherwise.
 */
using System.Windows.Controls;

namespace DataStream.WPFGUI.WindowView.Main.PanelSuper
{
    /// <summary>
    /// Interaction logic for PanelNavigation.xaml
    /// </summary>
    public partial class PanelNavigation : UserControl
    {
        public PanelNavigation()
        {
            InitializeComponent();
        }

        public PanelNavigationModel ViewModel => DataContext as PanelNavigationModel;
    }
}
