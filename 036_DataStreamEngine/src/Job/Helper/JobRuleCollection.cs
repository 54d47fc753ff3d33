/*
 * Keeps a list of Job elements tied to its Job. Each insert makes this list the element's
 * container, and each removal clears it. Every change raises CollectionChanged and is then
 * reported to the root JobRules, found by walking up through the owners. Replacing and clearing
 * are built from single removes and inserts, so the Job sees every step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Rules;
using System.Collections.ObjectModel;
using DataStream.Engine.Job.Events;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

namespace DataStream.Engine.Job.Helper
{
    /// <summary>
    /// A list of Job elements that knows its owner, sets each element's container, and reports
    /// its changes to the Job (JobChanged, undo).
    /// </summary>
    public class JobRuleCollection<T> : Collection<T>, IObservableCollectionIndexed<T>, IJobRuleContainer where T : class
    {
        /// <summary>
        /// The owner is the JobRules or an element; with none, changes raise only
        /// CollectionChanged.
        /// </summary>
        private object _owner;

        public JobRuleCollection()
        {
        }

        public JobRuleCollection(object owner)
        {
            _owner = owner;
        }

        public event CollectionChangeEventIndexedDelegate<T> CollectionChanged;

        /// <summary>
        /// Items already in the list are given this list as their container again.
        /// </summary>
        public void SetOwner(object owner)
        {
            _owner = owner;
            foreach (T item in this)
                (item as IJobRuleElement)?.SetContainer(this);
        }

        /// <summary>
        /// An owner that is a JobRules is the root; an element owner passes on its own root; any
        /// other owner gives null.
        /// </summary>
        public object GetRootElement()
        {
            if (_owner is JobRules)
                return _owner;
            return (_owner as IJobRuleElement)?.GetRootElement();
        }

        /// <summary>
        /// Items of another type give -1, not an exception.
        /// </summary>
        int IJobRuleContainer.IndexOf(object item) => item is T tItem ? IndexOf(tItem) : -1;

        /// <summary>
        /// An item of another type makes the cast throw InvalidCastException.
        /// </summary>
        void IJobRuleContainer.Insert(int index, object item) => Insert(index, (T)item);

        /// <summary>
        /// The rule with the ID, or null.
        /// </summary>
        public T FindByID(Guid id)
        {
            // Items that aren't JobRule_Base never match.
            return this.FirstOrDefault(item => (item as JobRule_Base)?.ID == id);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
                Add(item);
        }

        /// <summary>
        /// newIndex counts positions after the removal: [A,B,C] with Move(0,2) gives [B,C] and then
        /// [B,C,A]. The base methods raise no Added or Removed, so a single Moved is reported.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex)
                return;
            T item = this[oldIndex];
            base.RemoveItem(oldIndex);
            base.InsertItem(newIndex, item);
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(CollectionChangeAction.Moved, newIndex, oldIndex));
            (GetRootElement() as JobRules)?.OnContainerChanged(this, JobChangeAction.Moved, item, oldIndex, newIndex);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            (item as IJobRuleElement)?.SetContainer(this);
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(CollectionChangeAction.Added, index));
            (GetRootElement() as JobRules)?.OnContainerChanged(this, JobChangeAction.Added, item, index, index);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            // The item's container is cleared only after the reports, so during them the item
            // still reaches the Job through this list.
            base.RemoveItem(index);
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(CollectionChangeAction.Removed, index));
            (GetRootElement() as JobRules)?.OnContainerChanged(this, JobChangeAction.Removed, item, index, index);
            (item as IJobRuleElement)?.SetContainer(null);
        }

        protected override void SetItem(int index, T item)
        {
            // A replacement is reported as Removed and then Added, never as Changed.
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            JobRules jobRules = GetRootElement() as JobRules;
            // The removals are grouped into one undo batch, and finally closes it even when a
            // removal throws.
            jobRules?.EnterUndoBatch();
            try
            {
                // Removing from the end keeps the remaining indexes unchanged.
                while (Count > 0)
                    RemoveItem(Count - 1);
            }
            finally
            {
                jobRules?.ExitUndoBatch();
            }
            // Reset and Clear come once, after the batch, with index -1 since no single position
            // applies.
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(CollectionChangeAction.Reset, -1));
            jobRules?.OnContainerChanged(this, JobChangeAction.Clear, null, -1, -1);
        }
    }
}
