/*
 * Code-behind that loads the map panel's XAML and exposes its DataContext as a typed view model,
 * or null.
 */
using System.Windows.Controls;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed;

public partial class PanelActivityMap : UserControl
{
    public PanelActivityMap()
    {
        InitializeComponent();
    }

    public PanelActivityMapModel? ViewModel => DataContext as PanelActivityMapModel;
}
