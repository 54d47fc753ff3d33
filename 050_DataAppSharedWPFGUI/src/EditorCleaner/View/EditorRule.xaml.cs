using System.Windows.Controls;
using DataApp.Shared.WPFGUI.EditorCleaner.Model;

namespace DataApp.Shared.WPFGUI.EditorCleaner.View
{
    /// <summary>
    /// Interaction logic for EditorRule.xaml
    /// </summary>
    public partial class EditorRule : UserControl
    {
        public EditorRule()
        {
            InitializeComponent();
        }

        public EditorRuleModel ViewModel => DataContext as EditorRuleModel;
    }
}
