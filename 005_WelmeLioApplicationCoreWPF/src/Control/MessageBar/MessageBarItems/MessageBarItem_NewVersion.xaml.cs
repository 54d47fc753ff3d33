using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.MessageBarItems
{

	/// <summary>
	/// Interaction logic for MessageBarItem_NewVersion.xaml
	/// </summary>
	public partial class MessageBarItem_NewVersion : UserControl
	{

		#region construction and destruction

		/// <summary>
		/// Adds ViewCommandBindings after InitializeComponent, so any bindings placed in that
		/// collection beforehand take effect on this control.
		/// </summary>
		public MessageBarItem_NewVersion()
		{
			// InitializeComponent
			InitializeComponent();
			// add any view command handlers
			// CAUTION: CommandBinding will inherit the datacontext of its visual parent!!
			CommandBindings.AddRange(ViewCommandBindings);
		}

		#endregion construction and destruction

		#region view model

		/// <summary>
		/// expose the strong typed view model if needed
		/// </summary>
		public MessageBarItem_NewVersionModel ViewModel
		{
			// Returns null while DataContext is unset or holds any other type.
			get
			{
				return DataContext as MessageBarItem_NewVersionModel;
			}
		}

		private CommandBindingCollection _commandBindings;
		public CommandBindingCollection ViewCommandBindings
		{
			get
			{
				// Created on first access, so callers can add bindings before or after
				// construction.
				if (_commandBindings == null)
				{
					_commandBindings = new CommandBindingCollection();
				}
				return _commandBindings;
			}
		}
		#endregion view model

	}
}
