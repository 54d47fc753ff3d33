using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using DataApp.Shared.Engine.DataClean.Helper;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Row.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataApp.Shared.Engine.DataClean
{
    /// <summary>
    /// A Cleaner: row and column selectors, and the operations that use them (by ID).
    /// Stored as JSON. Changes to its rule lists are counted and, with UndoEnabled, can be undone.
    /// </summary>
    public class DataCleanRules
    {
        private CleanRuleCollection<RuleSelectionRow_Base> _rowSelectors;
        private CleanRuleCollection<RuleSelectionColumn_Base> _columnSelectors;
        private CleanRuleCollection<RuleOperationCell_Base> _cellOperators;
        private CleanRuleCollection<RuleOperationColumn_Base> _columnOperators;
        private CleanRuleCollection<RuleOperationRow_Base> _rowOperators;

        private readonly List<List<Action[]>> _undoSteps = new List<List<Action[]>>();
        private readonly List<List<Action[]>> _redoSteps = new List<List<Action[]>>();
        private List<Action[]> _batch;
        private int _batchDepth;
        private bool _applyingUndo;
        private int _changeCount;
        private int _savedChangeCount;
        private string _name = string.Empty;

        public DataCleanRules()
        {
            RowSelectors = new CleanRuleCollection<RuleSelectionRow_Base>();
            ColumnSelectors = new CleanRuleCollection<RuleSelectionColumn_Base>();
            CellOperators = new CleanRuleCollection<RuleOperationCell_Base>();
            ColumnOperators = new CleanRuleCollection<RuleOperationColumn_Base>();
            RowOperators = new CleanRuleCollection<RuleOperationRow_Base>();
        }

        public Guid ID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// A rename counts as a change, not kept for undo.
        /// </summary>
        public string Name { get => _name; set { if (_name != value) { _name = value; _changeCount++; } } }

        public CleanRuleCollection<RuleSelectionRow_Base> RowSelectors { get => _rowSelectors; set { _rowSelectors = value; value?.SetOwner(this); } }

        public CleanRuleCollection<RuleSelectionColumn_Base> ColumnSelectors { get => _columnSelectors; set { _columnSelectors = value; value?.SetOwner(this); } }

        public CleanRuleCollection<RuleOperationCell_Base> CellOperators { get => _cellOperators; set { _cellOperators = value; value?.SetOwner(this); } }

        public CleanRuleCollection<RuleOperationColumn_Base> ColumnOperators { get => _columnOperators; set { _columnOperators = value; value?.SetOwner(this); } }

        public CleanRuleCollection<RuleOperationRow_Base> RowOperators { get => _rowOperators; set { _rowOperators = value; value?.SetOwner(this); } }

        [XmlIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// While false, changes are counted but not kept for undo.
        /// </summary>
        [XmlIgnore]
        public bool UndoEnabled { get; set; }

        /// <summary>
        /// The number of changes made since the cleaner was created or opened.
        /// </summary>
        [XmlIgnore]
        public int ChangeCount => _changeCount;

        [XmlIgnore]
        public bool CanUndo => _undoSteps.Count > 0;

        [XmlIgnore]
        public bool CanRedo => _redoSteps.Count > 0;

        public static DataCleanRules CreateNew(bool undoEnabled = false)
        {
            return new DataCleanRules { UndoEnabled = undoEnabled };
        }

        /// <summary>
        /// A Cleaner saved without a name is named after its file. Once read, its edits are kept
        /// for undo, as a new Cleaner's are.
        /// </summary>
        public static DataCleanRules FromFile(string fileName)
        {
            DataCleanRules cleanRules = JSON.Decode<DataCleanRules>(File.ReadAllText(fileName, Encoding.UTF8));
            cleanRules.FileName = fileName;
            if (string.IsNullOrEmpty(cleanRules.Name))
                cleanRules.Name = Path.GetFileNameWithoutExtension(fileName);
            cleanRules._savedChangeCount = cleanRules._changeCount;
            cleanRules.UndoEnabled = true;
            return cleanRules;
        }

        /// <summary>
        /// A new cleaner starts named and with a selector of all rows, unchanged.
        /// </summary>
        public void InitialiseNew()
        {
            Name = "New Cleaner";
            RowSelectors.Add(new RuleSelectionRow_All { Name = "All Rows" });
            _savedChangeCount = _changeCount;
            _undoSteps.Clear();
            _redoSteps.Clear();
        }

        public bool HasChanged() => _changeCount != _savedChangeCount;

        /// <summary>
        /// Marks the cleaner saved, when it was saved with the document holding it.
        /// </summary>
        public void ResetChanged()
        {
            _savedChangeCount = _changeCount;
        }

        /// <summary>
        /// True when the cleaner has a file to save to.
        /// </summary>
        public bool CanAutoSave() => !string.IsNullOrEmpty(FileName);

        public void Save()
        {
            SaveAs(FileName);
        }

        public void SaveAs(string fileName)
        {
            File.WriteAllText(fileName, JSON.Encode(this), Encoding.UTF8);
            FileName = fileName;
            _savedChangeCount = _changeCount;
        }

        #region Undo

        public void EnterUndoBatch()
        {
            if (_batchDepth++ == 0)
                _batch = new List<Action[]>();
        }

        public void ExitUndoBatch()
        {
            if (_batchDepth == 0)
                return;
            if (--_batchDepth == 0)
            {
                if (_batch.Count > 0)
                    PushUndo(_batch);
                _batch = null;
            }
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            List<Action[]> step = _undoSteps[_undoSteps.Count - 1];
            _undoSteps.RemoveAt(_undoSteps.Count - 1);
            Apply(Enumerable.Reverse(step).Select(action => action[0]));
            _redoSteps.Add(step);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            List<Action[]> step = _redoSteps[_redoSteps.Count - 1];
            _redoSteps.RemoveAt(_redoSteps.Count - 1);
            Apply(step.Select(action => action[1]));
            _undoSteps.Add(step);
        }

        private void Apply(IEnumerable<Action> actions)
        {
            _applyingUndo = true;
            try
            {
                foreach (Action action in actions)
                    action();
            }
            finally
            {
                _applyingUndo = false;
            }
        }

        /// <summary>
        /// A rule's own settings were edited: counted as a change, not kept for undo.
        /// </summary>
        public void OnRuleEdited()
        {
            _changeCount++;
        }

        internal void OnRulesChanged(Action undo, Action redo)
        {
            _changeCount++;
            if (_applyingUndo || !UndoEnabled)
                return;
            if (_batch != null)
                _batch.Add(new[] { undo, redo });
            else
                PushUndo(new List<Action[]> { new[] { undo, redo } });
        }

        private void PushUndo(List<Action[]> step)
        {
            _undoSteps.Add(step);
            _redoSteps.Clear();
        }

        #endregion
    }
}
