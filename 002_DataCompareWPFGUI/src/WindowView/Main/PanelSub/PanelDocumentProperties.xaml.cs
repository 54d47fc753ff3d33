using System.Windows.Controls;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSub
{
    /// <summary>
    /// The view of the document properties panel below the pages.
    /// </summary>
    public partial class PanelDocumentProperties : UserControl
    {
        public PanelDocumentProperties()
        {
            InitializeComponent();
        }
    }
}
