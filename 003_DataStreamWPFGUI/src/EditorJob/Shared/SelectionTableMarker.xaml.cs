/*
 * Code-behind for a plain WPF control that loads its XAML and detaches its own Unloaded handler on
 * the first unload.
 */
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.Shared
{
	/// <summary>
	/// Interaction logic for SelectionTableMarker.xaml
	/// </summary>
	public partial class SelectionTableMarker : UserControl
	{
		#region Constructor

		public SelectionTableMarker()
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
