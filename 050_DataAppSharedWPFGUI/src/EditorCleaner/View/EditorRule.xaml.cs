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

        private void Rule_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            ViewModel?.RuleEdited();
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                ViewModel?.RuleEdited();
            }
        }
    }
}
