/*
 * Code-behind of the instruction panel, with no logic beyond its XAML.
 */
using System.Windows.Controls;

namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Interaction logic for OperationPanel_Instruction.xaml
  /// </summary>
  public partial class OperationPanel_Instruction : UserControl
  {
    public OperationPanel_Instruction()
    {
      // Loads the XAML content; without it the panel stays empty.
      InitializeComponent();
    }
  }
}
