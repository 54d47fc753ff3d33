/*
 * Signature of Job change handlers, receiving the Job and the change.
 */
namespace DataStream.Engine.Job.Events
{
    public delegate void JobChangeEventDelegate(JobRules sender, JobChangeEventArgs args);
}
