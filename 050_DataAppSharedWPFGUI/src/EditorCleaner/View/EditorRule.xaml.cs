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
        /// An object or list setting has a grid of its own, so it has no column, nor has a value
        /// the user doesn't set or the rule doesn't save. Each cell puts its value in the rule as
        /// the user types, a date, time or number with a fraction once its cell is committed, as its
        /// converted value would otherwise replace the text being typed (a trigger of its own keeps
        /// the binding writing inside the row's binding group, which would hold it until the row
        /// commits) and tells of it.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Cancel = !EditorRuleModel.IsPlain(e.PropertyType) || !EditorRuleModel.IsSetting(((System.ComponentModel.PropertyDescriptor)e.PropertyDescriptor).ComponentType.GetProperty(e.PropertyName));
            System.Windows.Data.Binding binding = ((e.Column as DataGridBoundColumn)?.Binding ?? (e.Column as DataGridComboBoxColumn)?.SelectedItemBinding) as System.Windows.Data.Binding;
            if (binding != null)
            {
                binding.NotifyOnSourceUpdated = true;
                System.Type type = System.Nullable.GetUnderlyingType(e.PropertyType) ?? e.PropertyType;
                binding.UpdateSourceTrigger = type == typeof(System.DateTime) || type == typeof(System.TimeSpan)
                    || type == typeof(decimal) || type == typeof(double) || type == typeof(float)
                    ? System.Windows.Data.UpdateSourceTrigger.LostFocus : System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            }
        }
    }
}
