/*
 * Code-behind for a start panel: it loads its XAML and exposes its DataContext as a typed view
 * model.
 */
using WelmeLio.Core.WPFGUI.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel;

public partial class PanelStart : UserControl
{
    public PanelStart()
    {
        InitializeComponent();
    }

    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
        this.FindVisualParent<Window>();

        base.OnVisualParentChanged(oldParent);
    }

    /// <summary>
    /// Null when DataContext is unset or is not a PanelStartModel, so callers must check it.
    /// </summary>
    public PanelStartModel? ViewModel => DataContext as PanelStartModel;
}
