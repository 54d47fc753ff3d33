using WelmeLio.Core.Architecture.Threading;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface
{

    /// <summary>
    /// A queued analysis job wrapping one action.
    /// </summary>
    public interface IAnalysisTask : ITask
    {

        /// <summary>
        /// For information only. The type will specify what tasks can not run in parallel.
        /// </summary>
        object Action { get; }

        /// <summary>
        /// Useful to see if the task has completed by not been removed.
        /// </summary>
        /// <returns>true the task has completed.</returns>
        bool IsCompleted();
    }
}
