/*
 * Code-behind for the message history popup; the constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows.Controls.Primitives;

namespace DataCompare.WPFGUI.WindowView.Main.Control
{
    /// <summary>
    /// Interaction logic for Popup_MessageHistory.xaml
    /// </summary>
    public partial class Popup_MessageHistory : Popup
    {
        public Popup_MessageHistory()
        {
            InitializeComponent();
        }

    }
}
