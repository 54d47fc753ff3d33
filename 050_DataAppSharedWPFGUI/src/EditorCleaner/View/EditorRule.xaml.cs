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

        /// <summary>
        /// An object or list setting has a grid of its own, so it has no column; each cell tells
        /// of a value it has put in the rule.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Cancel = !EditorRuleModel.IsPlain(e.PropertyType);
            System.Windows.Data.Binding binding = ((e.Column as DataGridBoundColumn)?.Binding ?? (e.Column as DataGridComboBoxColumn)?.SelectedItemBinding) as System.Windows.Data.Binding;
            if (binding != null)
                binding.NotifyOnSourceUpdated = true;
        }
    }
}
