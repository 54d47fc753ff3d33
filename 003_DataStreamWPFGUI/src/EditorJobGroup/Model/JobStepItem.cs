using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataStream.Engine.Job.Events;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;

namespace DataStream.WPFGUI.EditorJobGroup.Model
{
    /// <summary>
    /// One step of a Job as the editor's tree shows it: the rules of its list, in the Job's order.
    /// </summary>
    public class JobStepItem
    {
        private readonly IJobRuleContainer _container;
        private readonly ObservableCollection<JobRule_Base> _rules;

        public JobStepItem(string title, IJobRuleContainer container)
        {
            Title = title;
            _container = container;
            _rules = new ObservableCollection<JobRule_Base>(((IEnumerable<JobRule_Base>)container).ToList());
        }

        public string Title { get; }

        public ObservableCollection<JobRule_Base> Rules => _rules;

        /// <summary>
        /// Follows a change of the Job's lists; changes of other lists are ignored.
        /// </summary>
        public void OnJobChanged(JobChangeEventArgs args)
        {
            if (args.Container != _container)
                return;
            JobRule_Base rule = args.Item as JobRule_Base;
            switch (args.Action)
            {
                case JobChangeAction.Added:
                    _rules.Insert(_container.IndexOf(rule), rule);
                    break;
                case JobChangeAction.Removed:
                    _rules.Remove(rule);
                    break;
                case JobChangeAction.Moved:
                    _rules.Move(_rules.IndexOf(rule), _container.IndexOf(rule));
                    break;
                case JobChangeAction.Clear:
                    _rules.Clear();
                    break;
            }
        }
    }
}
