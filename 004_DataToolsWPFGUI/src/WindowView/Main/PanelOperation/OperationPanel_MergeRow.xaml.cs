using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Interaction logic for OperationPanel_MergeRow.xaml
  /// </summary>
  public partial class OperationPanel_MergeRow : UserControl
  {
    public OperationPanel_MergeRow()
    {
      InitializeComponent();
    }
  }
}
