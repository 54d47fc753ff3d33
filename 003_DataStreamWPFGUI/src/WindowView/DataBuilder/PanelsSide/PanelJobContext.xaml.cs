/*
 * Code-behind for the job context side panel; it only loads its markup.
 */
using System.Windows.Controls;

namespace DataStream.WPFGUI.WindowView.DataBuilder.PanelsSide;

public partial class PanelJobContext : UserControl
{
	public PanelJobContext()
	{
		InitializeComponent();
	}
}
