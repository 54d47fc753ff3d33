/*
 * Code-behind for the row-count split sub-panel. It loads the XAML and exposes the data context as
 * SubSplitRow_CountModel, or null for any other type.
 */
using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow
{
	/// <summary>
	/// Interaction logic for SubSplitRow_Count.xaml
	/// </summary>
	public partial class SubSplitRow_Count : UserControl
	{
		public SubSplitRow_Count()
		{
			InitializeComponent();
		}

		public SubSplitRow_CountModel ViewModel
		{
			get
			{
				return DataContext as SubSplitRow_CountModel;
			}
		}
	}
}
