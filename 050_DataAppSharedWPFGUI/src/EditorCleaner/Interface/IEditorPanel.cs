using System.ComponentModel;
using DataApp.Shared.Engine.DataClean.Rules;

namespace DataApp.Shared.WPFGUI.EditorCleaner.Interface
{
    /// <summary>
    /// The editor of one clean rule.
    /// </summary>
    public interface IEditorPanel : INotifyPropertyChanged
    {
        CleanRule_Base Rule { get; }
    }

    /// <summary>
    /// An editor of a rule that can find only, or find and replace.
    /// </summary>
    public interface IEditorPanelReplace : IEditorPanel
    {
        bool ShowReplace { get; set; }
    }
}
