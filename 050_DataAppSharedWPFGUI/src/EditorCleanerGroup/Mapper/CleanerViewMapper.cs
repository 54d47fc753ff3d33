/*
 * Turns a clean rule into its editor view model: a null rule gives null, and any other rule gives
 * a new EditorRuleModel cast to the requested type.
 */
using DataApp.Shared.Engine.DataClean.Rules;
using DataApp.Shared.WPFGUI.EditorCleaner.Model;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace DataApp.Shared.WPFGUI.EditorCleanerGroup.Mapper
{
    /// <summary>
    /// Makes the editor view model of a clean rule.
    /// </summary>
    public static class CleanerViewMapper
    {
        public static TViewModel CreateEditorViewModel<TRule, TViewModel>(IViewModel parentViewModel, TRule rule)
            where TRule : CleanRule_Base
            where TViewModel : class
        {
            if (rule == null)
                return null;

            // The as cast gives null, not an exception, when TViewModel is a type EditorRuleModel
            // cannot be cast to.
            return new EditorRuleModel(rule) as TViewModel;
        }
    }
}
