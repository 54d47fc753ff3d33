namespace DataStream.Engine.Job.Interface
{
    /// <summary>
    /// A list of Job elements; its owner is the Job or the rule that holds it.
    /// </summary>
    public interface IJobRuleContainer
    {
        int Count { get; }

        int IndexOf(object item);

        void RemoveAt(int index);

        void Insert(int index, object item);

        void Move(int oldIndex, int newIndex);

        object GetRootElement();
    }
}
