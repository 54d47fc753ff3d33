using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataStream.WPFGUI.WindowView.Main.Notification.MessageBar
{
    public partial class MessageBarHost : UserControl
    {
        #region Instance Fields

        private CommandBindingCollection _commandBindings;

        #endregion
        #region Initialization
        public MessageBarHost()
        {
            InitializeComponent();
            // The lazily created collection is registered once, here, so bindings added to
            // ViewCommandBindings later still reach this control.
            CommandBindings.AddRange(ViewCommandBindings);
        }

        #endregion
        #region Public Properties
        // Typed convenience for code-behind; XAML still uses the DataContext binding.
        public MessageBarHostModel ViewModel => DataContext as MessageBarHostModel;
        // Commands this view (and all children) expose to shortcuts and bindings.
        public CommandBindingCollection ViewCommandBindings
        {
            get
            {
                // Created on first access; the constructor's call is therefore what creates it.
                if (_commandBindings == null)
                {
                    _commandBindings = new CommandBindingCollection();
                }
                return _commandBindings;
            }
        }
        #endregion
    }
}
