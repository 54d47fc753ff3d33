using System;

namespace WelmeLio.Core.Architecture.Threading.Background
{
    /// <summary>
    /// Producer side for background tasks; Initialise sets the name, total size or both.
    /// </summary>
    public interface IMonitor
    {
        bool IsExecuting();

        /// <summary>
        /// Setup the progress tracking
        /// </summary>
        /// <param name="strName">Name of the background task</param>
        /// <param name="intTaskSize">Total items in the task</param>
        void Initialise(string strName, int intTaskSize);

        /// <summary>
        /// Setup the progress tracking
        /// </summary>
        /// <param name="strName">Name of the background task</param>
        void Initialise(string strName);

        /// <summary>
        /// Setup the progress tracking
        /// </summary>
        /// <param name="intTaskSize">Total items in the task</param>
        void Initialise(int intTaskSize);

        /// <summary>
        /// Template for the status message reported to consumers.
        /// </summary>
        void SetMessageTemplate(string strMessage);

        /// <summary>
        /// The position is expected to be between zero and the task size set in Initialise.
        /// </summary>
        void UpdateProgress(int intTaskPosition);

        void UpdateError(Exception expError);
    }
}
