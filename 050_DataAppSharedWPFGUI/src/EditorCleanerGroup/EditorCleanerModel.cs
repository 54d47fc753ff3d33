/*
 * Backs the cleaner editor: it holds one DataCleanRules, flattens its five rule lists into Rules,
 * and keeps a selected rule whose EditorRuleModel is made through CleanerViewMapper. Each
 * structural edit (paste, duplicate, delete, move, undo, redo, clean-up) goes through Change,
 * which wraps it in the cleaner's undo batch, then raises Rules again and tells the parent. Cut,
 * copy and paste carry the rule as JSON inside a private wrapper, under a clipboard format name of
 * its own. Commands are built on first read and are enabled only while a cleaner is loaded and,
 * where they need one, a selected rule that the cleaner still holds.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Rules;
using DataApp.Shared.WPFGUI.EditorCleaner.Interface;
using DataApp.Shared.WPFGUI.EditorCleaner.Model;
using DataApp.Shared.WPFGUI.EditorCleanerGroup.Interface;
using DataApp.Shared.WPFGUI.EditorCleanerGroup.Mapper;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataApp.Shared.WPFGUI.EditorCleanerGroup
{
    /// <summary>
    /// Edits a cleaner: the selected rule can be cut, copied, pasted, duplicated, deleted and moved
    /// within its list; changes are undone through the cleaner. The parent hears of each change.
    /// </summary>
    public class EditorCleanerModel : BaseViewModel
    {
        /// <summary>
        /// Paste is enabled only while the clipboard holds data under this name, which ActionCopy
        /// writes.
        /// </summary>
        private const string ClipboardFormat = "DataApp.CleanRule";

        private readonly IEditCleanerParent _parent;
        private DataCleanRules _dataCleaner;
        private CleanRule_Base _selectedRule;
        private IEditorPanel _ruleEditor;
        private bool _guideVisible;

        /// <summary>
        /// Each command is created on the first read of its property and then reused.
        /// </summary>
        private RelayCommand _cmdCut, _cmdCopy, _cmdPaste, _cmdDuplicate, _cmdDelete, _cmdUndo, _cmdRedo, _cmdMoveUp, _cmdMoveDown, _cmdAutoCleanUp;

        public EditorCleanerModel(IEditCleanerParent parent)
        {
            _parent = parent;
        }

        public DataCleanRules DataCleaner
        {
            get => _dataCleaner;
            set
            {
                // A new cleaner drops the selection, as the old rule belongs to the old cleaner's
                // lists; Rules and CleanerName are raised so bindings read the new cleaner.
                if (SetAndNotify(ref _dataCleaner, value))
                {
                    SelectedRule = null;
                    RaisePropertyChanged(nameof(Rules));
                    RaisePropertyChanged(nameof(CleanerName));
                }
            }
        }

        /// <summary>
        /// The cleaner's name; a rename is a change the parent hears of.
        /// </summary>
        public string CleanerName
        {
            get => _dataCleaner?.Name;
            set
            {
                // Precondition: a cleaner is loaded, as the name is written straight onto it.
                _dataCleaner.Name = value;
                _parent?.CleanerChanged(this);
            }
        }

        /// <summary>
        /// Every rule of the cleaner: row and column selectors, then column, row and cell
        /// operations.
        /// </summary>
        public CleanRule_Base[] Rules => _dataCleaner == null ? new CleanRule_Base[0] : AllLists().SelectMany(list => list.Cast<CleanRule_Base>()).ToArray();

        /// <summary>
        /// Selecting a rule opens its editor.
        /// </summary>
        public CleanRule_Base SelectedRule
        {
            get => _selectedRule;
            set
            {
                if (SetAndNotify(ref _selectedRule, value))
                {
                    // Each change of selection makes a fresh editor; for a null rule the mapper
                    // returns null, so RuleEditor becomes null too.
                    _ruleEditor = CleanerViewMapper.CreateEditorViewModel<CleanRule_Base, IEditorPanel>(null, value);
                    // An edit may rename the rule, so the list shows the rules again.
                    if (_ruleEditor is EditorRuleModel ruleEditor)
                        ruleEditor.Edited += (sender, args) => { RefreshRules(); _parent?.CleanerChanged(this); };
                    RaisePropertyChanged(nameof(RuleEditor));
                }
            }
        }

        /// <summary>
        /// The editor of the selected rule, or null.
        /// </summary>
        public IEditorPanel RuleEditor => _ruleEditor;

        /// <summary>
        /// The rule being edited (the selected one).
        /// </summary>
        public CleanRule_Base EditRuleSelected => _selectedRule;

        public bool GuideVisible
        {
            get => _guideVisible;
            set => SetAndNotify(ref _guideVisible, value);
        }

        /// <summary>
        /// Cut, copy, duplicate and delete need a selected rule that one of the five lists still
        /// contains.
        /// </summary>
        public ICommand CommandCut => _cmdCut ?? (_cmdCut = new RelayCommand(ActionCut, CanSelected));
        public ICommand CommandCopy => _cmdCopy ?? (_cmdCopy = new RelayCommand(ActionCopy, CanSelected));
        public ICommand CommandPaste => _cmdPaste ?? (_cmdPaste = new RelayCommand(ActionPaste, CanPaste));
        public ICommand CommandDuplicate => _cmdDuplicate ?? (_cmdDuplicate = new RelayCommand(ActionDuplicate, CanSelected));
        public ICommand CommandDelete => _cmdDelete ?? (_cmdDelete = new RelayCommand(ActionDelete, CanSelected));
        /// <summary>
        /// Undo and redo also run through Change, so the restored rules are shown again and the
        /// parent is told; they are enabled only by the cleaner's own CanUndo and CanRedo.
        /// </summary>
        public ICommand CommandUndo => _cmdUndo ?? (_cmdUndo = new RelayCommand(obj => Change(() => _dataCleaner.Undo()), obj => _dataCleaner?.CanUndo == true));
        public ICommand CommandRedo => _cmdRedo ?? (_cmdRedo = new RelayCommand(obj => Change(() => _dataCleaner.Redo()), obj => _dataCleaner?.CanRedo == true));
        /// <summary>
        /// Offsets are -1 and +1; CanMove keeps the target inside the list, e.g. the first rule
        /// cannot move up, since 0 - 1 = -1.
        /// </summary>
        public ICommand CommandMoveUp => _cmdMoveUp ?? (_cmdMoveUp = new RelayCommand(obj => MoveSelected(-1), obj => CanMove(-1)));
        public ICommand CommandMoveDown => _cmdMoveDown ?? (_cmdMoveDown = new RelayCommand(obj => MoveSelected(1), obj => CanMove(1)));
        public ICommand CommandAutoCleanUp => _cmdAutoCleanUp ?? (_cmdAutoCleanUp = new RelayCommand(ActionAutoCleanUp, obj => _dataCleaner != null));

        /// <summary>
        /// Shows the quick guide to the editor.
        /// </summary>
        public void ShowGuide()
        {
            GuideVisible = true;
        }

        /// <summary>
        /// Selects a rule, usually one just added (elsewhere, as the Data Designer does), which the
        /// parent hears of.
        /// </summary>
        public void ShowRule(CleanRule_Base rule)
        {
            // Rules is raised before the rule is selected, so the list already shows the new rule
            // when it becomes the selection.
            RefreshRules();
            SelectedRule = rule;
            _parent?.CleanerChanged(this);
        }

        /// <summary>
        /// A stale selection, such as a rule removed by undo, is not in any list, so these commands
        /// are disabled.
        /// </summary>
        private bool CanSelected(object objParam) => _dataCleaner != null && FindList(_selectedRule) != null;

        private bool CanPaste(object objParam) => _dataCleaner != null && Clipboard.ContainsData(ClipboardFormat);

        private void ActionCut(object objParam)
        {
            // Copy must run first: delete clears the selection that copy reads.
            ActionCopy(objParam);
            ActionDelete(objParam);
        }

        private void ActionCopy(object objParam)
        {
            // Stored as a JSON string of the wrapper; ActionPaste decodes the same wrapper type.
            Clipboard.SetData(ClipboardFormat, JSON.Encode(new ClipboardRule { Rule = _selectedRule }));
        }

        /// <summary>
        /// "top" and "bottom" place the pasted rule at that end of its list; otherwise it goes after
        /// the selected rule (or last).
        /// </summary>
        private void ActionPaste(object objParam)
        {
            // Decoding builds a new rule object, separate from the one that was copied.
            ClipboardRule clipboardRule = JSON.Decode<ClipboardRule>(Clipboard.GetData(ClipboardFormat) as string);
            CleanRule_Base rule = clipboardRule?.Rule;
            if (rule == null)
                return;
            // A fresh ID keeps the pasted rule apart from the copied one, which may still be in
            // the cleaner; ActionAutoCleanUp matches selectors by ID.
            rule.ID = Guid.NewGuid();
            // The target is the first list whose element type accepts the rule; when none does,
            // the paste is dropped.
            IList list = ListFor(rule);
            if (list == null)
                return;
            // Default is the end of the list. Example: selected rule at index 2 of the same list
            // and no parameter gives index 3, right after it; a selection in another list leaves
            // the rule last.
            int index = list.Count;
            if (objParam as string == "top")
                index = 0;
            else if (objParam as string != "bottom" && FindList(_selectedRule) == list)
                index = list.IndexOf(_selectedRule) + 1;
            // Selecting after Change means the rule is already in a list when RefreshRules and
            // FindList look for it.
            Change(() => list.Insert(index, rule));
            SelectedRule = rule;
        }

        private void ActionDuplicate(object objParam)
        {
            IList list = FindList(_selectedRule);
            // A JSON round trip through the wrapper makes a separate copy without touching the
            // clipboard.
            CleanRule_Base copy = JSON.Decode<ClipboardRule>(JSON.Encode(new ClipboardRule { Rule = _selectedRule })).Rule;
            copy.ID = Guid.NewGuid();
            // The copy goes right after the original: an original at index 0 puts the copy at
            // index 1.
            Change(() => list.Insert(list.IndexOf(_selectedRule) + 1, copy));
            SelectedRule = copy;
        }

        private void ActionDelete(object objParam)
        {
            IList list = FindList(_selectedRule);
            // The RefreshRules call inside Change already clears the selection, since no list
            // holds the removed rule any more.
            Change(() => list.Remove(_selectedRule));
            SelectedRule = null;
        }

        private void MoveSelected(int offset)
        {
            IList list = FindList(_selectedRule);
            int index = list.IndexOf(_selectedRule);
            // IList has no Move, so the list's runtime type must have a public Move(int, int)
            // found by reflection; index is read before Change, so it is the position before the
            // move.
            Change(() => list.GetType().GetMethod("Move").Invoke(list, new object[] { index, index + offset }));
        }

        private bool CanMove(int offset)
        {
            // With no cleaner or no selected rule, both move commands are disabled.
            IList list = _dataCleaner == null ? null : FindList(_selectedRule);
            if (list == null)
                return false;
            // Example: a rule at index 4 of a five-rule list moving down gives 5, which is not
            // below Count 5, so the move is refused.
            int index = list.IndexOf(_selectedRule) + offset;
            return index >= 0 && index < list.Count;
        }

        /// <summary>
        /// Removes the selectors no rule uses.
        /// </summary>
        private void ActionAutoCleanUp(object objParam)
        {
            Change(() =>
            {
                // Rules that may refer to a selector: the row selectors plus the three operator
                // lists; column selectors are not in this list.
                var rules = _dataCleaner.RowSelectors.Cast<CleanRule_Base>().Concat(_dataCleaner.ColumnOperators).Concat(_dataCleaner.RowOperators).Concat(_dataCleaner.CellOperators).ToList();
                // A rule with no row selector adds a null entry, which matches no selector's ID.
                var rowIDs = rules.Select(rule => rule.GetRowSelector()?.ID).ToList();
                var columnIDs = rules.Select(rule => rule.GetColumnSelector()?.ID).ToList();
                // ToList takes the unused selectors first, so the list is not changed while it is
                // being enumerated.
                foreach (var selector in _dataCleaner.RowSelectors.Where(rule => !rowIDs.Contains(rule.ID)).ToList())
                    _dataCleaner.RowSelectors.Remove(selector);
                foreach (var selector in _dataCleaner.ColumnSelectors.Where(rule => !columnIDs.Contains(rule.ID)).ToList())
                    _dataCleaner.ColumnSelectors.Remove(selector);
            });
        }

        private void Change(Action change)
        {
            // The finally block exits the batch even if the change throws; in that case the
            // refresh and the parent notice are skipped, as the exception propagates.
            _dataCleaner.EnterUndoBatch();
            try
            {
                change();
            }
            finally
            {
                _dataCleaner.ExitUndoBatch();
            }
            RefreshRules();
            _parent?.CleanerChanged(this);
        }

        /// <summary>
        /// Shows the rules again after a change; the selected rule stays selected while the
        /// cleaner holds it.
        /// </summary>
        private void RefreshRules()
        {
            // A rule the cleaner no longer holds, after a delete or an undo, is deselected, which
            // also sets RuleEditor to null.
            CleanRule_Base selected = _selectedRule;
            RaisePropertyChanged(nameof(Rules));
            SelectedRule = FindList(selected) != null ? selected : null;
        }

        private IList[] AllLists()
        {
            // This order is the order Rules lists the rules in and the order FindList and ListFor
            // search.
            return new IList[] { _dataCleaner.RowSelectors, _dataCleaner.ColumnSelectors, _dataCleaner.ColumnOperators, _dataCleaner.RowOperators, _dataCleaner.CellOperators };
        }

        private IList FindList(CleanRule_Base rule)
        {
            if (rule == null || _dataCleaner == null)
                return null;
            // Uses each list's own Contains, so a rule is found by the list's equality check.
            return AllLists().FirstOrDefault(list => list.Contains(rule));
        }

        private IList ListFor(CleanRule_Base rule)
        {
            // Requires generic lists; if a rule fits the element type of more than one list, the
            // earlier list wins.
            return AllLists().FirstOrDefault(list => list.GetType().GetGenericArguments()[0].IsInstanceOfType(rule));
        }

        /// <summary>
        /// Lets copy, paste and duplicate share one JSON shape, with the rule held as a property.
        /// </summary>
        private class ClipboardRule
        {
            public CleanRule_Base Rule { get; set; }
        }
    }
}
