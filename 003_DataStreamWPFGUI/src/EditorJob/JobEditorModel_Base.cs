/*
 * Base view model for editing one job rule. It holds the rule and the job container, listens to
 * the rule's PropertyChanged and passes each changed property name to OnRuleChanged, which
 * subclasses override to react. Disposing detaches that listener and drops the rule.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Common;

namespace DataStream.WPFGUI.EditorJob
{
    public class JobEditorModel_Base<TRule> : BaseComponentViewModel, IEditorPanelJob where TRule : JobRule_Base
    {
        private readonly IJobContainer _jobContainer;
        private TRule _ruleEdit;

        protected JobEditorModel_Base(IJobContainer jobContainer, TRule ruleEdit)
        {
            _jobContainer = jobContainer;

            _ruleEdit = ruleEdit;
            // ruleEdit must not be null because it is subscribed to immediately; DisposeObject
            // undoes the subscription so the rule's event no longer holds a reference to this
            // model.
            _ruleEdit.PropertyChanged += _ruleEdit_PropertyChanged;
        }

        protected override void DisposeObject()
        {
            if (_ruleEdit != null)
            {
                _ruleEdit.PropertyChanged -= _ruleEdit_PropertyChanged;
                // From here on Rule returns null, which the command checks in subclasses rely on.
                _ruleEdit = null;
            }

            base.DisposeObject();
        }

        public TRule Rule => _ruleEdit;

        JobRule_Base IEditorPanelJob.Rule => _ruleEdit;

        public JobRules JobRules => _jobContainer?.JobRules;

        protected virtual void OnRuleChanged(string propertyName)
        {
        }
        private void _ruleEdit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnRuleChanged(e.PropertyName);
        }
    }
}
