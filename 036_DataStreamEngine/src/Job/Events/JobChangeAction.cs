/*
 * Kinds of change to a Job list; Insert and Remove alias Added and Removed.
 */
namespace DataStream.Engine.Job.Events
{
    public enum JobChangeAction
    {
        Added,
        Changed,
        Removed,
        Clear,
        Moved,
        Insert = Added,
        Remove = Removed
    }
}
