/*
 * Code-behind of the cleaner editor; ViewModel reads DataContext as an EditorCleanerModel, and is
 * null when it holds anything else.
 */
using System.Windows.Controls;

namespace DataApp.Shared.WPFGUI.EditorCleanerGroup
{
    /// <summary>
    /// Interaction logic for EditorCleaner.xaml
    /// </summary>
    public partial class EditorCleaner : UserControl
    {
        public EditorCleaner()
        {
            InitializeComponent();
        }

        public EditorCleanerModel ViewModel => DataContext as EditorCleanerModel;
    }
}
