using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.Messages;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Interaction logic for EditPanel_SplitRow.xaml
    /// </summary>
    public partial class EditPanel_SplitRow : UserControl, IViewModelContainer
    {
        #region Constructor(s)

        public EditPanel_SplitRow()
        {
            InitializeComponent();
            Loaded += EditPanel_SplitRow_Loaded;
            Unloaded += EditPanel_SplitRow_Unloaded;
        }

        #endregion


        #region Properties Getters Setters

        /// <summary>
        /// A hard cast, so a DataContext of another type throws here.
        /// </summary>
        public EditPanel_SplitRowModel ViewModel => (EditPanel_SplitRowModel)this.DataContext;
        public BaseViewModel LocalViewModel => this.DataContext as WelmeLio.ApplicationCore.WPF.ViewModel.BaseComponentViewModel;

#endregion

        /// <summary>
        /// While shown, the panel listens for its model's MsgShowIndex, sent when a split rule is
        /// chosen.
        /// </summary>
        private void EditPanel_SplitRow_Loaded(object sender, RoutedEventArgs e)
        {
            ZoneApplication.Current.Mediator.Register<MsgShowIndex>(this, MsgShowIndex_Handler, DataContext);
        }

        private void EditPanel_SplitRow_Unloaded(object sender, RoutedEventArgs e)
        {
            ZoneApplication.Current.Mediator.UnRegister(this);
        }

        /// <summary>
        /// The message names the rule chosen; its entry in the rule list is scrolled into view.
        /// </summary>
        private bool MsgShowIndex_Handler(object sender, MsgShowIndex message)
        {
            var item = listRuleCode.Items.OfType<ListBoxItem>().FirstOrDefault(entry => Equals(entry.Tag, message.Name));
            if (item != null)
                listRuleCode.ScrollIntoView(item);
            return true;
        }

        /// <summary>
        /// Clicking the panel takes focus away from the editors inside it.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            this.Focus();
            base.OnMouseDown(e);
        }
    }
}
