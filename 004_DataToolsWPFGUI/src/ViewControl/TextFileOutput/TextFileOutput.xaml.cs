using System.Windows.Controls;

namespace DataTools.WPFGUI.ViewControl.TextFileOutput
{
    /// <summary>
    /// Interaction logic for TextFileOutput.xaml
    /// </summary>
    public partial class TextFileOutput : UserControl
    {
        public TextFileOutput()
        {
            InitializeComponent();
        }
    }
}
