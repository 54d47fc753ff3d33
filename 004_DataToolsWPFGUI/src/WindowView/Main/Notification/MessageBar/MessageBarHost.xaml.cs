/*
 * Code-behind for the message bar control: after loading its XAML it merges ViewCommandBindings,
 * created empty on first read, into the control's own CommandBindings, and exposes the data
 * context cast to MessageBarHostModel.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DataTools.WPFGUI.WindowView.Main.Notification.MessageBar
{
	/// <summary>
	/// Interaction logic for MessageBarHost.xaml
	/// </summary>
	public partial class MessageBarHost : UserControl
	{
		#region Variable

		private CommandBindingCollection _commandBindings;

		#endregion //Variable

		public MessageBarHost()
		{
			InitializeComponent();
			// Reading ViewCommandBindings here creates the collection, so only what it holds at
			// this moment is copied, and bindings added to it later are not merged.
			CommandBindings.AddRange(ViewCommandBindings);
		}

		public MessageBarHostModel ViewModel
		{
			get
			{
				return DataContext as MessageBarHostModel;
			}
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
