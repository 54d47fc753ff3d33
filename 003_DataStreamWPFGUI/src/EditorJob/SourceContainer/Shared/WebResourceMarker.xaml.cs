/*
 * Code-behind for a plain WPF control that loads its XAML and detaches its own Unloaded handler on
 * the first unload.
 */
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.SourceContainer.Shared
{
	/// <summary>
	/// Interaction logic for WebResourceMarker.xaml
	/// </summary>
	public partial class WebResourceMarker : UserControl
	{
		public WebResourceMarker()
		{
			InitializeComponent();

			Unloaded += Control_Unloaded;
		}

		#region Events
		private void Control_Unloaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= Control_Unloaded;
		}

		#endregion // Events
	}
}
