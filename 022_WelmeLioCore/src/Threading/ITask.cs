namespace WelmeLio.Core.Threading
{
    /// <summary>
    /// A unit of work run by a task manager, which is told when the task starts and when it
    /// completes.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Executes a task.
        /// </summary>
        void                        Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

        /// <summary>
        /// Returns true only if a task is still executing.
        /// </summary>
        bool                        IsExecuting();

        /// <summary>
        /// Abondon the execution of a task such that <see cref="IsExecuting"/> returns false.
        /// </summary>
        void                        Abandon();
    }

    /// <summary>
    /// Lets a running task check whether its executor is still active.
    /// </summary>
    public interface ITaskExecutor
    {
        bool                        IsRunning();
    }

    public interface ITaskManager
    {
        void                        WakeManager();
        void                        TaskStarting(ITask task);
        void                        ReportError(System.Exception expError);
        void                        TaskComplete(ITask task);
    }
}
