/*
 * Delegate shapes for background work. Each receives the progress monitor first: alone, with one
 * parameter, or with an input and an output. IBackgroundTask offers the single-monitor form as an
 * interface method.
 */
namespace WelmeLio.Core.Architecture.Threading.Background
{
    public delegate void BackgroundTaskDelegate(IMonitor monitor);
    public delegate void BackgroundTaskDelegate<TParameter>(IMonitor monitor, TParameter tParam);
    public delegate void BackgroundTaskDelegate<TInput, TOutput>(IMonitor monitor, TInput tInput, TOutput tOutput);

    public interface IBackgroundTask
    {
        /// <summary>
        /// The method to execute the task.
        /// </summary>
        /// <param name="monitor"></param>
        void ExecuteTask(IMonitor monitor);
    }
}
