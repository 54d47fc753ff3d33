/*
 * Code-behind for the deduplicate-rows panel. It exposes its DataContext twice: once cast to the
 * panel's own model, and once as a base view model for IViewModelContainer. It also takes keyboard
 * focus on any mouse press.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Interaction logic for EditPanel_DeduplicateRow.xaml
    /// </summary>
    public partial class EditPanel_DeduplicateRow : UserControl, IViewModelContainer
    {
        #region Constructor(s)

        public EditPanel_DeduplicateRow()
        {
            InitializeComponent();
        }

        #endregion


        #region Properties Getters Setters

        /// <summary>
        /// This is a hard cast, so a DataContext of any other type throws InvalidCastException; a
        /// null DataContext returns null.
        /// </summary>
        public EditPanel_DeduplicateRowModel ViewModel => (EditPanel_DeduplicateRowModel)this.DataContext;
        /// <summary>
        /// The as-cast gives null rather than throwing when the DataContext is not a
        /// BaseComponentViewModel.
        /// </summary>
        public BaseViewModel LocalViewModel => this.DataContext as WelmeLio.ApplicationCore.WPF.ViewModel.BaseComponentViewModel;

        #endregion

        /// <summary>
        /// Focus is taken before the base handler runs, so the press is processed with the panel
        /// already focused.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            this.Focus();
            base.OnMouseDown(e);
        }
    }
}
