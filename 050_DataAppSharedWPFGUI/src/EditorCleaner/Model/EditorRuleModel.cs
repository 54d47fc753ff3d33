using System;
using DataApp.Shared.Engine.DataClean.Rules;
using DataApp.Shared.WPFGUI.EditorCleaner.Interface;
using WelmeLio.Core.Common;

namespace DataApp.Shared.WPFGUI.EditorCleaner.Model
{
    /// <summary>
    /// Edits the properties of a clean rule; for a replace rule the replacement can be hidden so
    /// the rule only finds.
    /// </summary>
    public class EditorRuleModel : NotificationObject, IEditorPanelReplace
    {
        private readonly CleanRule_Base _rule;
        private bool _showReplace = true;

        public EditorRuleModel(CleanRule_Base rule)
        {
            _rule = rule;
        }

        public CleanRule_Base Rule => _rule;

        /// <summary>
        /// The rule as a one-row list, so a grid shows each of its properties as a column.
        /// </summary>
        public object[] RuleItems => new object[] { _rule };

        /// <summary>
        /// A setting of the rule was edited: the cleaner holding it counts a change, so closing asks to save.
        /// </summary>
        public void RuleEdited()
        {
            _rule.Owner?.OnRuleEdited();
            Edited?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised after a setting of the rule was edited, for the cleaner's editor to pass on.
        /// </summary>
        public event EventHandler Edited;

        public bool ShowReplace
        {
            get => _showReplace;
            set => SetAndNotify(ref _showReplace, value);
        }
    }
}
