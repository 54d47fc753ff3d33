/*
 * Code-behind for a plain WPF control that loads its XAML and detaches its own Unloaded handler
 * the first time the control is unloaded.
 */
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.Shared
{
	/// <summary>
	/// Interaction logic for JobHeaderOutputShaper.xaml
	/// </summary>
	public partial class JobHeaderOutputShaper : UserControl
	{
		#region Constructor
		public JobHeaderOutputShaper()
		{
			InitializeComponent();

			Unloaded += Control_Unloaded;
		}
		#endregion // Constructor

		#region Events
		private void Control_Unloaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= Control_Unloaded;
		}

		#endregion // Events
	}
}
