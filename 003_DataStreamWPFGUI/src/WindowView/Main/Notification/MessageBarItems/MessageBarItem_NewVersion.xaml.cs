/*
 * Code-behind for the new-version message-bar item; the UI and its buttons are bound through the
 * DataContext, which is expected to be a MessageBarItem_NewVersionModel.
 */
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Helper;
using WelmeLio.ApplicationCore.WPF.UpdateManagment.Model;
using DataStream.WPFGUI.Contract;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Windows.API;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using DataStream.WPFGUI.WindowView.Main.Notification.MessageBar;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using DataStream.WPFGUI.WindowView.Main.Notification.Interface;
using WelmeLio.Core.MVVM.Helper;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DataStream.WPFGUI.WindowView.Main.Notification.MessageBarItems
{
    public partial class MessageBarItem_NewVersion : UserControl
    {
        #region Instance Fields

        /// <summary>
        /// Created on first read of ViewCommandBindings.
        /// </summary>
        private CommandBindingCollection _commandBindings;

        #endregion

        #region Initialization
        public MessageBarItem_NewVersion()
        {
            InitializeComponent();
            // This is the first read, so the getter creates an empty collection and nothing is
            // added. AddRange copies entries, so bindings added to ViewCommandBindings later never
            // reach the control's CommandBindings.
            CommandBindings.AddRange(ViewCommandBindings);
        }

        #endregion
        #region Public Properties
        // Typed convenience for code-behind; XAML still uses the DataContext binding.
        public MessageBarItem_NewVersionModel ViewModel => DataContext as MessageBarItem_NewVersionModel;
        // Commands this view (and all children) expose to shortcuts and bindings.
        public CommandBindingCollection ViewCommandBindings
        {
            get
            {
                // Lazy creation means reading the property never returns null.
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
