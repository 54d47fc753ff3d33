using System.Windows;

namespace WelmeLio.Core.WPFGUI.Theme
{
	/// <summary>
	/// Blank placeholders for the resource keys that code and XAML name; merged by the application at start.
	/// </summary>
	public partial class PlaceholderResources : ResourceDictionary
	{
		public PlaceholderResources()
		{
			InitializeComponent();
		}
	}
}
