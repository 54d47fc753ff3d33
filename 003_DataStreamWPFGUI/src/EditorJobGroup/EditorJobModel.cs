/*
 * Edit state for one Job: the selected rule, the editor panel built for it, a fixed tree of step
 * items over the Job's rule lists, and the commands that change those lists. Every change goes
 * through Change, which wraps it in one undo batch on JobRules and then reports to the parent. The
 * Job's JobChanged events are passed on to each step item, so the tree follows inserts, removals
 * and moves without this model editing it. Selecting a rule replaces CurrentPanel and disposes the
 * old panel; disposal detaches the handler and disposes the last panel.
 */
using System;
using System.Linq;
using System.Windows.Input;
using DataApp.Shared.Engine.DataClean;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Events;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using DataStream.WPFGUI.EditorJob.Shared;
using DataStream.WPFGUI.EditorJobGroup.Interface;
using DataStream.WPFGUI.EditorJobGroup.Mapper;
using DataStream.WPFGUI.EditorJobGroup.Model;
using DataStream.WPFGUI.Macro;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataStream.WPFGUI.EditorJobGroup
{
    /// <summary>
    /// Edits a Job: the selected rule gets its editor panel and can be cut, copied, pasted,
    /// duplicated, deleted and moved within its list; changes undo through the Job. The parent
    /// hears of each change.
    /// </summary>
    public class EditorJobModel : BaseViewModel
    {
        /// <summary>
        /// May be null; Change then skips the notice.
        /// </summary>
        private readonly IEditJobParent _parent;
        /// <summary>
        /// Every JobRules read goes through it; a null container means a null JobRules.
        /// </summary>
        private readonly IJobContainer _jobContainer;
        private JobRule_Base _selectedRule;
        /// <summary>
        /// Owned by this model: the setter disposes the old panel when it is replaced.
        /// </summary>
        private IEditorPanel _currentPanel;
        private JobClass _classHighlight = JobClass.Null;
        private bool _guideVisible;
        /// <summary>
        /// Stays empty when there is no JobRules, so Steps and the change handler still work.
        /// </summary>
        private readonly JobStepItem[] _steps = new JobStepItem[0];

        /// <summary>
        /// Each command is built on the first read of its property and reused after that.
        /// </summary>
        private RelayCommand _cmdCut, _cmdCopy, _cmdPaste, _cmdDuplicate, _cmdDelete, _cmdUndo, _cmdRedo, _cmdMoveUp, _cmdMoveDown, _cmdAddRule;

        public EditorJobModel(IEditJobParent parent, IJobContainer jobContainer)
        {
            _parent = parent;
            _jobContainer = jobContainer;
            // Nothing is selected yet, so the home panel comes first.
            _currentPanel = new JobEditor_HomeModel();

            if (JobRules != null)
            {
                // The steps in the order the Job runs them.
                _steps = new[]
                {
                    new JobStepItem("Sources", JobRules.SourceContainers),
                    new JobStepItem("Source Profiles", JobRules.SourceProfiles),
                    new JobStepItem("Cleaners", JobRules.CleanerReferences),
                    new JobStepItem("Outputs", JobRules.OutputContainers),
                    new JobStepItem("Output Formats", JobRules.OutputFormats),
                    new JobStepItem("Output Shapers", JobRules.OutputShapers),
                    new JobStepItem("Output Loggers", JobRules.OutputLoggers)
                };
                // Undone in DisposeObject; otherwise JobRules would keep this model reachable
                // through the handler.
                JobRules.JobChanged += JobRules_JobChanged;
            }
        }

        protected override void DisposeObject()
        {
            if (JobRules != null)
                JobRules.JobChanged -= JobRules_JobChanged;
            // Goes through the setter, which disposes the current panel.
            CurrentPanel = null;
            base.DisposeObject();
        }

        public JobRules JobRules => _jobContainer?.JobRules;

        /// <summary>
        /// The Job's tree: its steps, each with its rules.
        /// </summary>
        public JobStepItem[] Steps => _steps;

        /// <summary>
        /// The step of the Job shown highlighted (the one under the mouse).
        /// </summary>
        public JobClass ClassHighlight
        {
            get => _classHighlight;
            set => SetAndNotify(ref _classHighlight, value);
        }

        public bool GuideVisible
        {
            get => _guideVisible;
            set => SetAndNotify(ref _guideVisible, value);
        }

        /// <summary>
        /// Selecting a rule opens its editor; no rule shows the home panel.
        /// </summary>
        public JobRule_Base SelectedRule
        {
            get => _selectedRule;
            set
            {
                // The panel is rebuilt only when SetAndNotify reports a change, so setting the
                // same rule again keeps its editor.
                if (SetAndNotify(ref _selectedRule, value))
                {
                    CurrentPanel = value == null
                        ? new JobEditor_HomeModel()
                        : JobViewMapper.CreateEditorViewModel<JobRule_Base, IEditorPanel>(_jobContainer, value);
                }
            }
        }

        public IEditorPanel CurrentPanel
        {
            get => _currentPanel;
            private set
            {
                // Reassigning the same panel does nothing; otherwise the old one is disposed
                // before the new one is stored and announced.
                if (!Equals(_currentPanel, value))
                {
                    (_currentPanel as IDisposable)?.Dispose();
                    _currentPanel = value;
                    RaisePropertyChanged(nameof(CurrentPanel));
                }
            }
        }

        /// <summary>
        /// CanSelected needs a selected rule whose GetContainer is not null, which the cut, copy,
        /// duplicate and delete actions rely on.
        /// </summary>
        public ICommand CommandCut => _cmdCut ?? (_cmdCut = new RelayCommand(ActionCut, CanSelected));
        public ICommand CommandCopy => _cmdCopy ?? (_cmdCopy = new RelayCommand(ActionCopy, CanSelected));
        public ICommand CommandPaste => _cmdPaste ?? (_cmdPaste = new RelayCommand(ActionPaste, obj => JobRules != null && InteractiveExchangeJob.HasJobClipboardData()));
        public ICommand CommandDuplicate => _cmdDuplicate ?? (_cmdDuplicate = new RelayCommand(ActionDuplicate, CanSelected));
        public ICommand CommandDelete => _cmdDelete ?? (_cmdDelete = new RelayCommand(ActionDelete, CanSelected));
        /// <summary>
        /// Undo and redo pass through Change as well, so the parent hears of them; the == true test
        /// keeps them disabled without JobRules.
        /// </summary>
        public ICommand CommandUndo => _cmdUndo ?? (_cmdUndo = new RelayCommand(obj => Change(() => JobRules.Undo()), obj => JobRules?.CanUndo == true));
        public ICommand CommandRedo => _cmdRedo ?? (_cmdRedo = new RelayCommand(obj => Change(() => JobRules.Redo()), obj => JobRules?.CanRedo == true));
        /// <summary>
        /// Offsets -1 and +1 move by one place; CanMove keeps the target inside the list.
        /// </summary>
        public ICommand CommandMoveUp => _cmdMoveUp ?? (_cmdMoveUp = new RelayCommand(obj => MoveSelected(-1), obj => CanMove(-1)));
        public ICommand CommandMoveDown => _cmdMoveDown ?? (_cmdMoveDown = new RelayCommand(obj => MoveSelected(1), obj => CanMove(1)));

        /// <summary>
        /// Adds a new rule of the type given as the parameter (a rule type JobViewMapper maps to an
        /// editor).
        /// </summary>
        public ICommand CommandAddRule => _cmdAddRule ?? (_cmdAddRule = new RelayCommand(ActionAddRule, CanAddRule));

        public void ShowGuide()
        {
            GuideVisible = true;
        }

        /// <summary>
        /// Shows the referenced cleaner again, after it was edited elsewhere.
        /// </summary>
        public void RefreshCleaner()
        {
            (_currentPanel as IEditorPanelCleanerRef)?.RefreshCleaner();
        }

        private bool CanSelected(object objParam) => _selectedRule?.GetContainer() != null;

        private void ActionCut(object objParam)
        {
            // Delete runs after the copy and clears the selection, which brings back the home
            // panel.
            ActionCopy(objParam);
            ActionDelete(objParam);
        }

        private void ActionCopy(object objParam)
        {
            InteractiveExchangeJob.ToClipBoard(new IJobRule[] { _selectedRule });
        }

        /// <summary>
        /// "top" and "bottom" place the rules at that end of their lists; otherwise after the
        /// selected rule when it is in the same list.
        /// </summary>
        private void ActionPaste(object objParam)
        {
            // No rules on the clipboard: nothing changes.
            IJobRule[] rules = InteractiveExchangeJob.JobsFromClipBoard();
            if (rules == null)
                return;
            JobRule_Base last = null;
            Change(() =>
            {
                foreach (JobRule_Base rule in rules.OfType<JobRule_Base>())
                {
                    // Fresh IDs keep pasted rules apart from the rules they were copied from,
                    // which may still be in the Job.
                    rule.ID = Guid.NewGuid();
                    // FindContainer picks the list for the rule; a null result skips it.
                    IJobRuleContainer container = JobRules.FindContainer(rule);
                    if (container == null)
                        continue;
                    // Example: with the selected rule at index 2 of the same list and neither
                    // "top" nor "bottom", the rule goes to 3; with a selection in another list it
                    // goes to the end.
                    int index = container.Count;
                    if (objParam as string == "top")
                        index = 0;
                    else if (objParam as string != "bottom" && _selectedRule?.GetContainer() == container)
                        index = container.IndexOf(_selectedRule) + 1;
                    container.Insert(index, rule);
                    last = rule;
                }
            });
            // If nothing was inserted, the selection stays as it was.
            if (last != null)
                SelectedRule = last;
        }

        /// <summary>
        /// The new rule goes after the selected rule when that is in the same list, otherwise last,
        /// named after its kind, and is selected for editing.
        /// </summary>
        private void ActionAddRule(object objParam)
        {
            // CanAddRule has checked that the parameter is a concrete JobRule_Base type;
            // CreateInstance also needs a public parameterless constructor.
            JobRule_Base rule = (JobRule_Base)Activator.CreateInstance((Type)objParam);
            rule.Name = rule.TypeName;
            if (rule is CleanerReferenceEmbedded embedded)
            {
                // An embedded reference holds its own cleaner, which starts like a new one.
                embedded.Cleaner = DataCleanRules.CreateNew(true);
                embedded.Cleaner.InitialiseNew();
            }
            IJobRuleContainer container = JobRules.FindContainer(rule);
            // No list for this rule: nothing is added and the selection stays.
            if (container == null)
                return;
            // Example: a selected rule at index 1 of the same list gives 2; a selection in another
            // list, or none, gives the end.
            int index = _selectedRule?.GetContainer() == container ? container.IndexOf(_selectedRule) + 1 : container.Count;
            Change(() => container.Insert(index, rule));
            // Selecting after the insert opens the new rule's editor.
            SelectedRule = rule;
        }

        private bool CanAddRule(object objParam)
        {
            // Guards the cast and the CreateInstance call in ActionAddRule.
            return JobRules != null && objParam is Type ruleType && !ruleType.IsAbstract && typeof(JobRule_Base).IsAssignableFrom(ruleType);
        }

        private void ActionDuplicate(object objParam)
        {
            IJobRuleContainer container = _selectedRule.GetContainer();
            JobRule_Base copy = (JobRule_Base)_selectedRule.Clone();
            // The copy goes right after the original.
            Change(() => container.Insert(container.IndexOf(_selectedRule) + 1, copy));
            SelectedRule = copy;
        }

        private void ActionDelete(object objParam)
        {
            IJobRuleContainer container = _selectedRule.GetContainer();
            // The index is looked up inside the batch; clearing the selection afterwards disposes
            // the deleted rule's editor.
            Change(() => container.RemoveAt(container.IndexOf(_selectedRule)));
            SelectedRule = null;
        }

        private void MoveSelected(int offset)
        {
            IJobRuleContainer container = _selectedRule.GetContainer();
            // Read before the batch, so the move uses the position CanMove checked.
            int index = container.IndexOf(_selectedRule);
            Change(() => container.Move(index, index + offset));
        }

        private bool CanMove(int offset)
        {
            IJobRuleContainer container = _selectedRule?.GetContainer();
            if (container == null)
                return false;
            // Example: a rule at index 0 with offset -1 gives -1, so Move Up is off; the last rule
            // with +1 gives Count, so Move Down is off.
            int index = container.IndexOf(_selectedRule) + offset;
            return index >= 0 && index < container.Count;
        }

        private void JobRules_JobChanged(JobRules sender, JobChangeEventArgs args)
        {
            // Each step ignores changes to lists other than its own.
            foreach (JobStepItem step in _steps)
                step.OnJobChanged(args);
        }

        private void Change(Action change)
        {
            // One batch per action makes a paste of several rules a single undo step; finally
            // closes the batch even when the change throws.
            JobRules.EnterUndoBatch();
            try
            {
                change();
            }
            finally
            {
                JobRules.ExitUndoBatch();
            }
            // The parent is told only after the batch closes, and not at all if the change threw.
            _parent?.JobChanged(this);
        }
    }
}
