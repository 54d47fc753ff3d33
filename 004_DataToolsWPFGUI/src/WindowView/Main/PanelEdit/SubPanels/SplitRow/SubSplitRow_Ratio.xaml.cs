/*
 * Code-behind for the row-ratio split sub-panel. It loads the XAML and exposes the data context as
 * SubSplitRow_RatioModel, or null for any other type.
 */
using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow
{
	/// <summary>
	/// Interaction logic for SubSplitRow_Ratio.xaml
	/// </summary>
	public partial class SubSplitRow_Ratio : UserControl
	{
		public SubSplitRow_Ratio()
		{
			InitializeComponent();
		}

		public SubSplitRow_RatioModel ViewModel
		{
			get
			{
				return DataContext as SubSplitRow_RatioModel;
			}
		}
	}
}
