using System.Windows.Controls;

namespace DataTools.WPFGUI.ViewControl.TextFileInput
{
    /// <summary>
    /// Interaction logic for TextFileSource.xaml
    /// </summary>
    public partial class TextFileSource : UserControl
    {
        public TextFileSource()
        {
            InitializeComponent();
        }
    }
}
