/*
 * Code-behind for an information item view. The constructor adds the ViewCommandBindings
 * collection to the control's CommandBindings.
 */
namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.MessageBarItems
{
    using WelmeLio.Core.MVVM.Extensions;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class MessageBarItem_Information : UserControl
    {
        private CommandBindingCollection _commandBindings;

        public MessageBarItem_Information()
        {
            InitializeComponent();
            // Reading ViewCommandBindings here creates the collection on first access. At this
            // point it is still empty.
            this.CommandBindings.AddRange(this.ViewCommandBindings);
        }

        // all publics
        public MessageBarItem_InformationModel ViewModel 
        {
            // Returns null when the DataContext is not an information item model.
            get { return this.DataContext as MessageBarItem_InformationModel; }
        }

        public CommandBindingCollection ViewCommandBindings
        {
            get
            {
                if (_commandBindings == null)
                {
                    _commandBindings = new CommandBindingCollection();
                }

                return _commandBindings;
            }
        }
    }
}
