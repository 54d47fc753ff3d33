/*
 * Keeps each rule's Owner in step with the collection and reports every insert, remove, replace
 * and move to the owning cleaner as an undo action and a redo action. Until SetOwner is called the
 * owner is null, so changes are not reported and added rules get a null Owner.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DataApp.Shared.Engine.DataClean.Rules;

namespace DataApp.Shared.Engine.DataClean.Helper
{
    /// <summary>
    /// A list of a cleaner's rules; adds, removes and moves are reported to the cleaner (change
    /// count, undo) and to the lists that show them.
    /// </summary>
    public class CleanRuleCollection<T> : ObservableCollection<T> where T : class
    {
        private DataCleanRules _owner;

        public DataCleanRules Owner => _owner;

        /// <summary>
        /// Also hands the owner to every rule added before this call.
        /// </summary>
        internal void SetOwner(DataCleanRules owner)
        {
            _owner = owner;
            foreach (T item in this)
                SetRuleOwner(item, owner);
        }

        private static void SetRuleOwner(T item, DataCleanRules owner)
        {
            if (item is CleanRule_Base rule)
                rule.Owner = owner;
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
                Add(item);
        }

        public new void Move(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex)
                return;
            T item = this[oldIndex];
            // Goes through the base methods, not the overrides, so a move is reported once, with
            // its own undo pair, instead of as a removal and an insert.
            base.RemoveItem(oldIndex);
            base.InsertItem(newIndex, item);
            _owner?.OnRulesChanged(() => Move(newIndex, oldIndex), () => Move(oldIndex, newIndex));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            SetRuleOwner(item, _owner);
            _owner?.OnRulesChanged(() => RemoveAt(index), () => Insert(index, item));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            SetRuleOwner(item, null);
            _owner?.OnRulesChanged(() => Insert(index, item), () => RemoveAt(index));
        }

        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);
            SetRuleOwner(oldItem, null);
            SetRuleOwner(item, _owner);
            _owner?.OnRulesChanged(() => this[index] = oldItem, () => this[index] = item);
        }

        protected override void ClearItems()
        {
            // Removing from the last index keeps the lower indexes fixed, so each recorded undo
            // reinserts its rule where it was. The finally exits the batch even when a removal
            // throws.
            _owner?.EnterUndoBatch();
            try
            {
                while (Count > 0)
                    RemoveItem(Count - 1);
            }
            finally
            {
                _owner?.ExitUndoBatch();
            }
        }
    }
}
