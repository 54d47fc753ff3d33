/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJobGroup;

public partial class EditorJobPallete : UserControl
{
    public EditorJobPallete()
    {
        InitializeComponent();
    }
}
