/*
 * Code-behind for a WPF user control that passes list box selection changes on to the bound item
 * collections. Two handlers, one for source columns and one for target map items, do the same work
 * on different item types.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using DataCompare.WPFGUI.Model;
using DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Interfaces;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap;

public partial class ColumnSelectMapControl : UserControl, IViewModelContainer
{
    public ColumnSelectMapControl()
        => InitializeComponent();

    /// <summary>
    /// The direct cast throws if DataContext is another type, whereas LocalViewModel gives null in
    /// that case.
    /// </summary>
    public ColumnSelectMapControlModel ViewModel => (ColumnSelectMapControlModel)this.DataContext;
    public BaseViewModel? LocalViewModel 
        => this.DataContext as BaseViewModel;

    private void ListColumnsSource_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The handler does nothing unless the sender is a ListBox whose ItemsSource is a
        // ColumnSelectCollection.
        if(sender is ListBox listbox)
        if(listbox.ItemsSource is ColumnSelectCollection cic)
        {
            // OfType drops any added or removed entries that are not ColumnSelect.
            cic.UpdateVirtualisedViewItems(e.AddedItems.OfType<ColumnSelect>(), e.RemovedItems.OfType<ColumnSelect>());

            // Only a change with no additions and several removals, such as 0 added and 3 removed,
            // also calls UpdateViewItemsNotIn with the items still selected and false.
            if (e.AddedItems.Count ==0 && e.RemovedItems.Count > 1){
                cic.UpdateViewItemsNotIn(listbox.SelectedItems.OfType<ColumnSelect>(), false);
            }
        }
    }
    
    private void ListColumnsTarget_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if(sender is ListBox listbox)
        if(listbox.ItemsSource is ColumnMapItemCollection cic)
        {
            // Same flow as the source handler, but for ItemSelect<ColumnMapItem> entries in a
            // ColumnMapItemCollection.
            cic.UpdateVirtualisedViewItems(e.AddedItems.OfType<ItemSelect<ColumnMapItem>>(), e.RemovedItems.OfType<ItemSelect<ColumnMapItem>>());

            if (e.AddedItems.Count ==0 && e.RemovedItems.Count > 1){
                cic.UpdateViewItemsNotIn(listbox.SelectedItems.OfType<ItemSelect<ColumnMapItem>>(), false);
            }
        }
    }
}
