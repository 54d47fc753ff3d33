using System;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface
{

    /// <summary>
    /// Responsible for managing the analysis of text data for salient information.
    /// </summary>
    public interface IAnalysisManager
    {

        /// <summary>
        /// Is the analysis running
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Starts the action and calls actComplete with its tracker when it ends.
        /// </summary>
        IAnalysisTracker<TResult> StartAction<TResult>(IAnalysisAction<TResult> action, Action<IAnalysisTracker<TResult>> actComplete);

        /// <summary>
        /// Cancellation and lookup go by action type, so one call covers every running task of that
        /// type.
        /// </summary>
        void CancelAction(Type typeTask);

        bool IsActionRunning(Type typeTask);

    }

}
