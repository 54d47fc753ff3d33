/*
 * Code-behind for the multi-source editor control: it loads its XAML, exposes its DataContext cast
 * to JobEditor_Source_MultiModel, and removes its Unloaded handler the first time the control
 * unloads.
 */
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
	/// <summary>
	/// Interaction logic for JobEditor_Source_Multi.xaml
	/// </summary>
	public partial class JobEditor_Source_Multi : UserControl
	{
		#region Constructor

		public JobEditor_Source_Multi()
		{
			InitializeComponent();

			Unloaded += Control_Unloaded;
		}
		#endregion // Constructor

		#region Properties

		public JobEditor_Source_MultiModel ViewModel
		{
			// Gives null while DataContext is unset and throws InvalidCastException if DataContext
			// holds another type.
			get { return (JobEditor_Source_MultiModel)DataContext; }
		}

		#endregion // Properties

		#region Events
		private void Control_Unloaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= Control_Unloaded;
		}

		#endregion // Events

	}
}
