/*
 * Code-behind of the merge-column panel, with no logic beyond its XAML.
 */
using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Interaction logic for OperationPanel_MergeColumn.xaml
  /// </summary>
  public partial class OperationPanel_MergeColumn : UserControl
  {
    public OperationPanel_MergeColumn()
    {
      // Loads the XAML content; without it the panel stays empty.
      InitializeComponent();
    }
  }
}
