/*
 * Code-behind for a WPF user control that routes its commands to the view model set as its
 * DataContext and adjusts how expanders and tree items react to mouse and load events. Each
 * DataContext change clears and rebuilds CommandBindings, so commands reach the current view
 * model's handlers; a missing or other-typed DataContext leaves no bindings.
 */
using DataStream.WPFGUI.Commands;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Extensions;
using System.Windows;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub;

public partial class PanelJobThroughPut : UserControl
{
    public PanelJobThroughPut()
    {
        InitializeComponent();
        // Bindings are built only from this handler, so the control has none until its DataContext
        // changes.
        this.DataContextChanged += Control_DataContextChanged;
    }

    /// <summary>
    /// Yields null for a DataContext of another type, which UpdateCommandBindings treats as no view
    /// model.
    /// </summary>
    public PanelJobThroughPutModel ViewModel => DataContext as PanelJobThroughPutModel;

    // Dynamically build the list of CommandBindings when the DataContext change to ensure that the command
    //   implementations are mapped to the correct instance of the ViewModel
    private void UpdateCommandBindings()
    {
        // Clearing first drops handlers of a replaced view model so they are not left behind.
        CommandBindings.Clear();

        if (ViewModel == null)
            return;

        CommandBindings.AddRange(new[]
        {
            CommandMap.MapTo(DataStreamCommands.Refresh,             ViewModel.CommandRefresh),
            CommandMap.MapTo(NavigationExCommands.ShowDataDesigner,  ViewModel.CommandShowDataDesigner),
            CommandMap.MapTo(DataStreamCommands.StartProcessTasks,   ViewModel.CommandProcess)
        });
    }
    private void Control_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateCommandBindings();
    }

    private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is Expander expander)
        {
            // Preview events tunnel, so the expander takes focus before its children handle the
            // click.
            expander.    Focus();
        }
    }

    private void TreeItem_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Walking up the visual tree lets a click on any element inside the item's template select
        // it.
        TreeViewItem item = (sender as FrameworkElement).FindVisualParent<TreeViewItem>();
        if (item != null)
                item.IsSelected = true;
    }

    private void Expander_OnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is Expander expander)
        {
            // Stretches the first content presenter found below the expander so its content fills
            // the available width.
            ContentPresenter contentPresenter = expander.FindVisualChild<ContentPresenter>(); 
            if (contentPresenter != null) 
                contentPresenter.HorizontalAlignment = HorizontalAlignment.Stretch;        
        }
    }


}
