/*
 * Hosts the message bar view and connects the routed message bar commands to the commands of
 * whatever MessageBarHostModel is its DataContext. The bindings are rebuilt each time the
 * DataContext changes. A DataContext that is not a MessageBarHostModel leaves the control with no
 * command bindings.
 */
namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar
{
    using WelmeLio.ApplicationCore.WPF.Commands;
    using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface;
    using WelmeLio.Core.MVVM.Helper;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MessageBarHost.xaml
    /// </summary>
    public partial class MessageBarHost : UserControl
    {
        public MessageBarHost()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
            DataContextChanged += Window_DataContextChanged;
        }

        // Publics
        public MessageBarHostModel ViewModel
        {
            // The 'as' cast returns null for any other DataContext type. UpdateCommandBindings
            // relies on that null to skip binding.
            get { return this.DataContext as MessageBarHostModel; }
        }

        // Privates
        private void UpdateCommandBindings()
        {
            // Clear all existing bindings
            CommandBindings.Clear();

            // Ensure that we have a ViewModel to bind the commands too
            if (ViewModel == null)
            {
                // Returns only after the clear above, so commands bound to an earlier view model
                // are never left behind.
                return;
            }

            // Map the commands
            CommandBindings.AddRange(new[] {
                CommandMap.MapTo(CoreCommands.MessageBarCloseAll, ViewModel.CommandMessageBarCloseAll),
                CommandMap.MapTo(CoreCommands.MessageBarClose, ViewModel.CommandMessageBarClose)
            });
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
          
        }

        private void Window_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Rebinding here, instead of once in the constructor, keeps the routed commands
            // pointing at the current view model's RelayCommands.
            UpdateCommandBindings();
        }
    }
}
