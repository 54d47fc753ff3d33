/*
 * Expands the collapsed activity panel when a mouse button is pressed anywhere inside this host,
 * except on a button.
 */
using DataCompare.WPFGUI.WindowView.Main.Interface;
using WelmeLio.Core.WPFGUI.Extensions;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.Control;

public partial class PanelActivityHost : UserControl
{
    public PanelActivityHost()
    {
        InitializeComponent();
    }

    private void StackPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        var source = e.OriginalSource as System.Windows.DependencyObject;

        var button = source?.FindVisualParent<Button>();

        // Presses inside a Button, at any depth, are ignored here, so clicking a button never
        // expands the panel.
        if (button != null)
            return;

        // Without an IPageCompare DataContext, the press changes nothing.
        if (DataContext is IPageCompare pageCompare)
            pageCompare.ActivityPanelCollapsed = false;
    }
}
