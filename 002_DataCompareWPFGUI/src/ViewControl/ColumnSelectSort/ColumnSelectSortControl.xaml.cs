/*
 * Code-behind for a control with a source list of columns and a target list of sort columns. Each
 * list's selection changes are passed to the collection bound as that list's ItemsSource, so the
 * collection can update its own items to match. The DataContext is also exposed as the control's
 * view model.
 */
using System.Linq;
using System.Windows.Controls;

using DataCompare.WPFGUI.Model;
using DataCompare.WPFGUI.ViewControl.ColumnSelectSort.Model;

using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Interfaces;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectSort
{
    /// <summary>
    ///     Interaction logic for ColumnSelectSortControl.xaml
    /// </summary>
    public partial class ColumnSelectSortControl : IViewModelContainer
    {
        public ColumnSelectSortControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A direct cast, so a DataContext of another type throws InvalidCastException, while a
        /// null DataContext gives null.
        /// </summary>
        public ColumnSelectSortControlModel ViewModel => (ColumnSelectSortControlModel)DataContext;
        
        /// <summary>
        /// Uses as, so any other DataContext type gives null instead of throwing.
        /// </summary>
        public WelmeLio.Core.MVVM.EntityRelationship.Implimentation.BaseViewModel LocalViewModel =>
            DataContext as WelmeLio.Core.MVVM.EntityRelationship.Implimentation.BaseViewModel;

        private void ListColumnsSource_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListBox lb))
                return;
            if (!(lb.ItemsSource is ColumnItemCollection viewModelCollection))
                return;
            // OfType keeps only ColumnItem entries and drops any other added or removed objects.
            viewModelCollection.UpdateVirtualisedViewItems(e.AddedItems.OfType<ColumnItem>(),
                e.RemovedItems.OfType<ColumnItem>());

            // With nothing added and two or more removed, the still-selected items are also passed
            // with false.
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
                viewModelCollection.UpdateViewItemsNotIn(lb.SelectedItems.OfType<ColumnItem>(), false);
        }

        private void ListColumnsTarget_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListBox lb))
                return;
            if (!(lb.ItemsSource is ColumnSortItemCollection viewModelCollection))
                return;
            // Target items are ItemSelect<ColumnSortItem> wrappers, not bare ColumnSortItem
            // values.
            viewModelCollection.UpdateVirtualisedViewItems(e.AddedItems.OfType<ItemSelect<ColumnSortItem>>(), 
                e.RemovedItems.OfType<ItemSelect<ColumnSortItem>>());

            // Same multi-removal rule as the source list.
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
                viewModelCollection.UpdateViewItemsNotIn(lb.SelectedItems.OfType<ItemSelect<ColumnSortItem>>(), false);
        }
    }
}
