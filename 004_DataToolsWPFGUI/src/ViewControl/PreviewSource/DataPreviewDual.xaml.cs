/*
 * Renders a preview model's table as plain text: a header line of column names, then one list
 * entry per row, with cells joined by " | ". It follows whichever preview model is its data
 * context and moves its TableLoaded handler from the old model to the new one. It redraws at once,
 * so a context switch shows the new model's current table.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.WPFGUI.ViewControl.PreviewSource
{
    /// <summary>
    /// Interaction logic for DataPreviewDual.xaml: the column names and the rows of the table read,
    /// a line each, shown again after every load.
    /// </summary>
    public partial class DataPreviewDual : UserControl
    {
        public DataPreviewDual()
        {
            InitializeComponent();
            DataContextChanged += DataPreviewDual_DataContextChanged;
        }

        private void DataPreviewDual_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching the handler keeps the old model from redrawing this view after the context
            // has moved on.
            if (e.OldValue is DataPreviewDualModel oldModel)
                oldModel.TableLoaded -= Model_TableLoaded;
            if (e.NewValue is DataPreviewDualModel newModel)
                newModel.TableLoaded += Model_TableLoaded;
            // A null context, or one that is not a preview model, clears both the header and the
            // rows.
            ShowTable((e.NewValue as DataPreviewDualModel)?.SourceTable);
        }

        private void Model_TableLoaded(object sender, EventArgs e)
        {
            // After a failed read the sender's SourceTable is null, which clears the display.
            ShowTable((sender as DataPreviewDualModel)?.SourceTable);
        }

        private void ShowTable(RecordTable table)
        {
            if (table == null)
            {
                textColumns.Text = string.Empty;
                listRows.ItemsSource = null;
                return;
            }

            // For example, columns A and B with a row holding 1 and 2 give the header "A | B" and
            // the row entry "1 | 2".
            textColumns.Text = string.Join(" | ", Enumerable.Range(0, table.Columns.Count).Select(i => table.Columns[i].Name));
            listRows.ItemsSource = Enumerable.Range(0, table.Rows.Count).Select(i => string.Join(" | ", table.Rows[i].GetValues())).ToList();
        }
    }
}
