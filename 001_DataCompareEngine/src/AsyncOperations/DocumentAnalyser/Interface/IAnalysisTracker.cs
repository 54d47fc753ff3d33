using System;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface
{

    /// <summary>
    /// Responsible for providing a way that an analysis task could be tracked by some other module.
    /// </summary>
    public interface IAnalysisTracker
    {

        /// <summary>
        /// An exception that was thrown while the task is genrating it's result.
        /// </summary>
        Exception Error { get; }

        /// <summary>
        /// Provides a way to token cancel the running async task.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Has the task been cancelled or not completed.
        /// </summary>
        bool IsActive();
    }

    /// <summary>
    /// Specialised version of the IAnalysis tracker that holds the actual tracker result.
    /// </summary>
    /// <typeparam name="TResult">The tracker result of the analysis task.</typeparam>
    public interface IAnalysisTracker<TResult> : IAnalysisTracker
    {

        /// <summary>
        /// The result returned by the analysis task.
        /// </summary>
        TResult Result { get; }

    }

}
