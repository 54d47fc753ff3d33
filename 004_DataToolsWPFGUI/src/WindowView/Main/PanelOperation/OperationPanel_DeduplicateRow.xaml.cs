/*
 * Code-behind for the deduplicate-row operation panel markup. The constructor only loads that
 * markup.
 */
using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Interaction logic for OperationPanel_DeduplicateRow.xaml
  /// </summary>
  public partial class OperationPanel_DeduplicateRow : UserControl
  {
    public OperationPanel_DeduplicateRow()
    {
      InitializeComponent();
    }
  }
}
