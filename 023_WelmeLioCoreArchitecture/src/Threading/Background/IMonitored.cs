using System;

namespace WelmeLio.Core.Architecture.Threading.Background
{
    /// <summary>
    ///     Consumer interface
    /// </summary>
    public interface IMonitored
    {
        #region Properties

        /// <summary>
        /// Read-only view of a background task for callers that did not start it.
        /// </summary>
        String Name { get; }

        BackgroundState.Status Status { get; }

        int TaskPosition { get; }

        int TaskSize { get; }

        /// <summary>
        ///     Number of miliseconds since completion or progess update
        /// </summary>
        int Age { get; }

        /// <summary>
        /// Not nullable here, unlike ITracker.LastChange.
        /// </summary>
        DateTime LastChange { get; }

        /// <summary>
        /// Holds the failure, if there was one, after an unsuccessful run.
        /// </summary>
        Exception Error { get; }

        #endregion

        #region Operations

        bool IsExecuting();

        string GetStatusMessage();

        /// <summary>
        ///     Really could block forever
        /// </summary>
        void Abandon();

        /// <summary>
        ///     Blocks until either timeout or condition satified (either complete or error), when the wait expires
        ///     need to query state
        /// </summary>
        /// <param name="intTimeOut">Maximum miliseconds to wait for task to complete</param>
        /// <returns></returns>
        bool WaitCompleted(int intTimeOut);

        /// <summary>
        /// Completed covers both success and failure; Sucessful narrows it to success.
        /// </summary>
        bool Completed();

        bool Sucessful();

        #endregion
    }
}
