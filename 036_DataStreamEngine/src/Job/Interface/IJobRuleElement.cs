using System.ComponentModel;

namespace DataStream.Engine.Job.Interface
{
    /// <summary>
    /// A part of a Job (rule, cleaner reference, table marker, bucket) held in a container.
    /// </summary>
    public interface IJobRuleElement : INotifyPropertyChanged
    {
        IJobRuleContainer GetContainer();

        object GetRootElement();

        void SetContainer(IJobRuleContainer container);
    }
}
