namespace DataTools.Engine.Operation.Interface
{
    /// <summary>
    /// One run of an operation, as the task list shows it.
    /// </summary>
    public interface IOperationExecutor
    {
        string Name { get; }
        string SourceLocation { get; }
        string TargetName { get; }
        string TargetLocation { get; }
    }
}
