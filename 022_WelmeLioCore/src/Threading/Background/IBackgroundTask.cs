using System;

namespace WelmeLio.Core.Threading.Background
{
    /// <summary>
    /// The overloads supply the monitor with one parameter, or with an input and an output.
    /// </summary>
    public delegate void        BackgroundTaskDelegate(IMonitor monitor);
    public delegate void        BackgroundTaskDelegate<TParameter>(IMonitor monitor, TParameter tParam);
    public delegate void        BackgroundTaskDelegate<TInput, TOutput>(IMonitor monitor, TInput tInput, TOutput tOutput);

    public interface IBackgroundTask
    {
        /// <summary>
        /// Execute a task, potentially for a long period of time.
        /// </summary>
        void ExecuteTask(IMonitor monitor);
    }

    /// <summary>
    /// The wait handle indicates when the background task has been completed. The name can be used for event tracking.
    /// </summary>
    public interface IMonitored
    {
        string                      Name            { get; }
        BackgroundState.Status      Status          { get; }
        int                         TaskPosition    { get; }
        int                         TaskSize        { get; }
        int                         Age             { get; }
        DateTime                    LastChange      { get; }
        Exception                   Error           { get; }

        bool                        IsExecuting();
        string                      GetStatusMessage();

        void                        Abandon();
        /// <summary>
        /// Returns whether the task finished within the timeout.
        /// </summary>
        bool                        WaitCompleted(int intTimeOut);
        bool                        Completed();
        bool                        Sucessful();
    }

    /// <summary>
    /// A background task that can also be asked to stop, through the same monitor it runs with.
    /// </summary>
    public interface IStoppableTask : IBackgroundTask
    {
        void                        Stop(IMonitor monitor);
    }
}
