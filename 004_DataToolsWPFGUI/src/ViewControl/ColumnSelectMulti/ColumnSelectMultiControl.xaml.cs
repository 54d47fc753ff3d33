/*
 * Code-behind for the multi-column picker's markup. The constructor only loads that markup and
 * adds no logic of its own.
 */
using System.Windows.Controls;

namespace DataTools.WPFGUI.ViewControl.ColumnSelectMulti
{
    /// <summary>
    /// Interaction logic for ColumnSelectMultiControl.xaml
    /// </summary>
    public partial class ColumnSelectMultiControl : UserControl
    {
        public ColumnSelectMultiControl()
        {
            InitializeComponent();
        }
    }
}
