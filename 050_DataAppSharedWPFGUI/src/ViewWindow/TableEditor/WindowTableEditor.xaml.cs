using System.Windows;

namespace DataApp.Shared.WPFGUI.ViewWindow.TableEditor
{
    /// <summary>
    /// The window of WindowTableEditorModel.
    /// </summary>
    public partial class WindowTableEditor : Window
    {
        public WindowTableEditor()
        {
            InitializeComponent();
        }
    }
}
