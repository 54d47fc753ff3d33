/*
 * Holds a Job's rule lists, reads and writes them as UTF-8 JSON, tracks unsaved changes with a
 * counter and keeps undo and redo stacks. Each list setter makes this object the list's owner, so
 * elements below it reach it as their root and report back through OnElementChanged and
 * OnContainerChanged. Both record an undo action, unless an undo or redo is being applied, then
 * raise the change count and JobChanged. Actions recorded between EnterUndoBatch and the matching
 * ExitUndoBatch form one step; outside a batch each action is a step of its own. Pushing any new
 * step clears the redo stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Events;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataStream.Engine.Job
{
    /// <summary>
    /// A saved Job: its sources, outputs and the Cleaners applied on the way. Stored as JSON.
    /// Changes made to its rules are reported through JobChanged and can be undone.
    /// </summary>
    public class JobRules : DataApp.Shared.Engine.DataClean.Interface.ICleanerHost
    {
        /// <summary>
        /// Each list is set through its property, never the field, so that SetOwner ties it to this
        /// Job.
        /// </summary>
        private CleanerReferenceCollection _cleanerReferences;
        private JobRuleCollection<RuleSource_Base> _sourceContainers;
        private JobRuleCollection<RuleProfile_Base> _sourceProfiles;
        private JobRuleCollection<RuleOutput_Base> _outputContainers;
        private JobRuleCollection<RuleFormat_Base> _outputFormats;
        private JobRuleCollection<RuleShaper_Base> _outputShapers;
        private JobRuleCollection<RuleLogger_Base> _outputLoggers;

        /// <summary>
        /// Each entry is one step: a list of actions kept in the order they happened. The newest
        /// step is the last entry, and Undo and Redo both take from the end.
        /// </summary>
        private readonly List<List<UndoAction>> _undoSteps = new List<List<UndoAction>>();
        private readonly List<List<UndoAction>> _redoSteps = new List<List<UndoAction>>();
        /// <summary>
        /// The open batch is null outside EnterUndoBatch/ExitUndoBatch. _batchDepth counts nested
        /// enters, so only the outermost exit pushes the batch.
        /// </summary>
        private List<UndoAction> _batch;
        private int _batchDepth;
        /// <summary>
        /// True while ApplyUndo runs, so the changes it makes through lists and setters are not
        /// recorded again as new steps, which would also clear redo.
        /// </summary>
        private bool _applyingUndo;
        /// <summary>
        /// Rises by one for each reported change, undos and redos included. Example: save after 5
        /// changes (saved 5), then undo one, and the count is 6, so HasChanged is true.
        /// </summary>
        private int _changeCount;
        private int _savedChangeCount;

        public JobRules()
        {
            // Goes through the property setters so each new list gets this Job as its owner.
            CleanerReferences = new CleanerReferenceCollection();
            SourceContainers = new JobRuleCollection<RuleSource_Base>();
            SourceProfiles = new JobRuleCollection<RuleProfile_Base>();
            OutputContainers = new JobRuleCollection<RuleOutput_Base>();
            OutputFormats = new JobRuleCollection<RuleFormat_Base>();
            OutputShapers = new JobRuleCollection<RuleShaper_Base>();
            OutputLoggers = new JobRuleCollection<RuleLogger_Base>();
        }

        public event JobChangeEventDelegate JobChanged;

        /// <summary>
        /// A null list is stored without an owner call.
        /// </summary>
        public CleanerReferenceCollection CleanerReferences { get => _cleanerReferences; set { _cleanerReferences = value; value?.SetOwner(this); } }

        public JobRuleCollection<RuleSource_Base> SourceContainers { get => _sourceContainers; set { _sourceContainers = value; value?.SetOwner(this); } }

        public JobRuleCollection<RuleProfile_Base> SourceProfiles { get => _sourceProfiles; set { _sourceProfiles = value; value?.SetOwner(this); } }

        public JobRuleCollection<RuleOutput_Base> OutputContainers { get => _outputContainers; set { _outputContainers = value; value?.SetOwner(this); } }

        public JobRuleCollection<RuleFormat_Base> OutputFormats { get => _outputFormats; set { _outputFormats = value; value?.SetOwner(this); } }

        public JobRuleCollection<RuleShaper_Base> OutputShapers { get => _outputShapers; set { _outputShapers = value; value?.SetOwner(this); } }

        public JobRuleCollection<RuleLogger_Base> OutputLoggers { get => _outputLoggers; set { _outputLoggers = value; value?.SetOwner(this); } }

        /// <summary>
        /// Exposes the same cleaner list to ICleanerHost as a sequence of ICleanerReference.
        /// </summary>
        IEnumerable<DataApp.Shared.Engine.DataClean.Interface.ICleanerReference> DataApp.Shared.Engine.DataClean.Interface.ICleanerHost.CleanerReferences => CleanerReferences;

        /// <summary>
        /// The path the Job was opened from.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// The folder of the Job file.
        /// </summary>
        [XmlIgnore]
        public string FilePath => string.IsNullOrEmpty(FileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(FileName));

        public static JobRules CreateNew()
        {
            return new JobRules();
        }

        public static JobRules FromFile(string fileName)
        {
            JobRules jobRules = JSON.Decode<JobRules>(File.ReadAllText(fileName, Encoding.UTF8));
            jobRules.FileName = fileName;
            // Decoding reported changes that raised the count; resetting here makes HasChanged
            // false on a freshly opened Job.
            jobRules.ResetChanged();
            // Reading the rules recorded their inserts: a Job opens with nothing to undo.
            jobRules._undoSteps.Clear();
            // Embedded Cleaners are read into their references rule by rule: as read, they are unchanged.
            foreach (CleanerReferenceEmbedded reference in jobRules.CleanerReferences.OfType<CleanerReferenceEmbedded>())
                reference.Cleaner?.ResetChanged();
            return jobRules;
        }

        public void SaveAs(string fileName)
        {
            // If the write throws, FileName and the saved count stay as they were, so HasChanged
            // still reports the unsaved changes.
            File.WriteAllText(fileName, JSON.Encode(this), Encoding.UTF8);
            FileName = fileName;
            _savedChangeCount = _changeCount;
        }

        public void Save()
        {
            // Needs FileName, set by FromFile or an earlier SaveAs.
            SaveAs(FileName);
        }

        public bool HasChanged() => _changeCount != _savedChangeCount;

        public void ResetChanged()
        {
            _savedChangeCount = _changeCount;
        }

        public IEnumerable<JobRule_Base> AllRules()
        {
            // Lazy, in the order sources, profiles, outputs, formats, shapers, loggers. Cleaner
            // references are not included.
            return SourceContainers.Cast<JobRule_Base>()
                .Concat(SourceProfiles)
                .Concat(OutputContainers)
                .Concat(OutputFormats)
                .Concat(OutputShapers)
                .Concat(OutputLoggers);
        }

        /// <summary>
        /// The list a rule of this kind belongs in, or null.
        /// </summary>
        public IJobRuleContainer FindContainer(JobRule_Base rule)
        {
            // A null rule or an unlisted type matches no case and gets null.
            switch (rule)
            {
                case CleanerReference _: return CleanerReferences;
                case RuleSource_Base _: return SourceContainers;
                case RuleProfile_Base _: return SourceProfiles;
                case RuleOutput_Base _: return OutputContainers;
                case RuleFormat_Base _: return OutputFormats;
                case RuleShaper_Base _: return OutputShapers;
                case RuleLogger_Base _: return OutputLoggers;
                default: return null;
            }
        }

        public JobExecutor CreateExecutor(IJobEnvironment environment)
        {
            return new JobExecutor(this, environment);
        }

        #region Undo

        [XmlIgnore]
        public bool CanUndo => _undoSteps.Count > 0;

        [XmlIgnore]
        public bool CanRedo => _redoSteps.Count > 0;

        /// <summary>
        /// Changes made until the matching ExitUndoBatch undo as one step.
        /// </summary>
        public void EnterUndoBatch()
        {
            // The postfix compares the old depth, so only the first enter creates the batch.
            if (_batchDepth++ == 0)
                _batch = new List<UndoAction>();
        }

        public void ExitUndoBatch()
        {
            // An exit without a matching enter is ignored.
            if (_batchDepth == 0)
                return;
            if (--_batchDepth == 0)
            {
                // An empty batch pushes nothing, so the redo stack is kept.
                if (_batch.Count > 0)
                    PushUndo(_batch);
                _batch = null;
            }
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            List<UndoAction> step = _undoSteps[_undoSteps.Count - 1];
            _undoSteps.RemoveAt(_undoSteps.Count - 1);
            ApplyUndo(step, true);
            _redoSteps.Add(step);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            List<UndoAction> step = _redoSteps[_redoSteps.Count - 1];
            _redoSteps.RemoveAt(_redoSteps.Count - 1);
            ApplyUndo(step, false);
            _undoSteps.Add(step);
        }

        private void ApplyUndo(List<UndoAction> step, bool undo)
        {
            _applyingUndo = true;
            try
            {
                // Undo runs a step's actions newest first. Example: add at 0, then move 0→2; undo
                // moves 2→0 and then removes at 0.
                IEnumerable<UndoAction> actions = undo ? Enumerable.Reverse(step) : step;
                foreach (UndoAction action in actions)
                    (undo ? action.Undo : action.Redo)();
            }
            finally
            {
                _applyingUndo = false;
            }
        }

        private void Record(Action undo, Action redo)
        {
            // Changes made while undoing or redoing are not recorded.
            if (_applyingUndo)
                return;
            UndoAction action = new UndoAction(undo, redo);
            if (_batch != null)
                _batch.Add(action);
            else
                PushUndo(new List<UndoAction> { action });
        }

        private void PushUndo(List<UndoAction> step)
        {
            _undoSteps.Add(step);
            _redoSteps.Clear();
        }

        private class UndoAction
        {
            public UndoAction(Action undo, Action redo)
            {
                Undo = undo;
                Redo = redo;
            }

            public Action Undo { get; }
            public Action Redo { get; }
        }

        #endregion

        #region Change Notification

        internal void OnElementChanged(IJobRuleElement element, string propertyName, object oldValue, object newValue)
        {
            // Only a public writable property gets an undo action. Other changes still raise the
            // count and JobChanged.
            var property = element.GetType().GetProperty(propertyName);
            if (property != null && property.CanWrite)
            {
                // The undo action sets the value through the setter, so SetAndNotify calls back
                // here while _applyingUndo is true: the count rises and the event fires, but
                // nothing is recorded.
                Record(() => property.SetValue(element, oldValue), () => property.SetValue(element, newValue));
            }
            _changeCount++;
            JobChanged?.Invoke(this, new JobChangeEventArgs(JobChangeAction.Changed, element.GetContainer(), element, propertyName));
        }

        internal void OnContainerChanged(IJobRuleContainer container, JobChangeAction action, object item, int oldIndex, int newIndex)
        {
            // Added is undone by removing at the new index and Removed by inserting at the old
            // one; Moved swaps the indexes. Any other action records nothing but still counts as a
            // change.
            switch (action)
            {
                case JobChangeAction.Added:
                    Record(() => container.RemoveAt(newIndex), () => container.Insert(newIndex, item));
                    break;
                case JobChangeAction.Removed:
                    Record(() => container.Insert(oldIndex, item), () => container.RemoveAt(oldIndex));
                    break;
                case JobChangeAction.Moved:
                    Record(() => container.Move(newIndex, oldIndex), () => container.Move(oldIndex, newIndex));
                    break;
            }
            _changeCount++;
            JobChanged?.Invoke(this, new JobChangeEventArgs(action, container, item));
        }

        #endregion
    }
}
