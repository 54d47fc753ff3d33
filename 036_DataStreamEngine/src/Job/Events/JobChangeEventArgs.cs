/*
 * Carries one change to a Job: its kind, the list involved, the item concerned and an optional
 * property name.
 */
using System;
using DataStream.Engine.Job.Interface;

namespace DataStream.Engine.Job.Events
{
    public class JobChangeEventArgs : EventArgs
    {
        /// <summary>
        /// propertyName defaults to null, as in the list change reports.
        /// </summary>
        public JobChangeEventArgs(JobChangeAction action, IJobRuleContainer container, object item, string propertyName = null)
        {
            Action = action;
            Container = container;
            Item = item;
            PropertyName = propertyName;
        }

        public JobChangeAction Action { get; }

        /// <summary>
        /// The list that changed, or that holds the changed item.
        /// </summary>
        public IJobRuleContainer Container { get; }

        public object Item { get; }

        public string PropertyName { get; }
    }
}
