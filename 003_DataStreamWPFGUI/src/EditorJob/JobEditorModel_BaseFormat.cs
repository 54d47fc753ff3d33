/*
 * Editor base for format rules that adds two rule lists, output shapers and output loggers, taken
 * from the job's rules when the editor is built. It also adds two commands that clear the rule's
 * chosen shaper or logger. Each command is enabled only while the rule exists and has that ID set.
 */
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using System.Windows.Input;

namespace DataStream.WPFGUI.EditorJob
{
    public class JobEditorModel_BaseFormat<TRule> : JobEditorModel_BaseProcess<TRule> where TRule : RuleFormat_Base
    {
        private readonly BoundCollection<JobRule_Base> _listShapers = new BoundCollection<JobRule_Base>();
        private readonly BoundCollection<JobRule_Base> _listLoggers = new BoundCollection<JobRule_Base>();

        private RelayCommand _cmdShaperClear;
        private RelayCommand _cmdLoggerClear;

        protected JobEditorModel_BaseFormat(IJobContainer jobContainer, TRule ruleEdit) : base(jobContainer, ruleEdit)
        {
            // Both lists are filled once here through JobRules, so the job container passed in
            // must be non-null by this point.
            _listShapers.Load(JobRules.OutputShapers);
            _listLoggers.Load(JobRules.OutputLoggers);
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        public BoundCollection<JobRule_Base> Shapers => _listShapers;

        public BoundCollection<JobRule_Base> Loggers => _listLoggers;

        /// <summary>
        /// Created on first access and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        public ICommand CommandShaperClear => _cmdShaperClear ?? (_cmdShaperClear = new RelayCommand(ActionShaperClear, CanShaperClear));

        public ICommand CommandLoggerClear => _cmdLoggerClear ?? (_cmdLoggerClear = new RelayCommand(ActionLoggerClear, CanLoggerClear));

        #region Shaper Clear Command

        private void ActionShaperClear(object objParam)
        {
            // Clearing the ID makes CanShaperClear return false, because it tests ShaperID for
            // null.
            Rule.ShaperID = null;
        }

        private bool CanShaperClear(object objParam)
        {
            var rule = Rule;
            // Rule is null after disposal, so the command reports itself disabled instead of
            // failing on a null rule.
            if (rule == null)
                return false;

            return rule.ShaperID != null;
        }
        #endregion

        #region Logger Clear Command

        private void ActionLoggerClear(object objParam)
        {
            Rule.LoggerID = null;
        }

        private bool CanLoggerClear(object objParam)
        {
            var rule = Rule;
            if (rule == null)
                return false;

            return rule.LoggerID != null;
        }
        #endregion
    }
}
