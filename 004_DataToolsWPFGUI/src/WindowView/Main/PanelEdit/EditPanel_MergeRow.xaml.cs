/*
 * Code-behind for the merge-rows panel. It exposes the DataContext as the typed panel model and as
 * a base view model for IViewModelContainer, and takes focus on mouse press.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Interaction logic for EditPanel_MergeRow.xaml
    /// </summary>
    public partial class EditPanel_MergeRow : UserControl, IViewModelContainer
    {
        #region Constructor(s)

        public EditPanel_MergeRow()
        {
            InitializeComponent();
        }

        #endregion


        #region Properties Getters Setters

        /// <summary>
        /// This is a hard cast, so a DataContext of another type throws InvalidCastException; null
        /// passes through as null.
        /// </summary>
        public EditPanel_MergeRowModel ViewModel => (EditPanel_MergeRowModel)this.DataContext;
        /// <summary>
        /// The as-cast yields null when the DataContext is not a BaseComponentViewModel.
        /// </summary>
        public BaseViewModel LocalViewModel => this.DataContext as WelmeLio.ApplicationCore.WPF.ViewModel.BaseComponentViewModel;

        #endregion

        /// <summary>
        /// The panel focuses itself before the base mouse handling runs.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            this.Focus();
            base.OnMouseDown(e);
        }
    }
}
