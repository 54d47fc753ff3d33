using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Interface
{
    /// <summary>
    /// Messages are built between OpenMessage and CloseMessage; IsMessageOpen reports whether one
    /// is in progress.
    /// </summary>
    public interface IMessageFormater : IMessageBuffer
    {
        /// <summary>
        /// The start of the message that is about to be logged
        /// </summary>
        void OpenMessage(LogMessage mbMessage, AdditionalInfo aiExtraInfoSink);

        bool IsMessageOpen();

        void Write(string strText);
        void Write(LogMessage mbMessage);

        void WriteLine(string strMessage);
        void WriteLine(LogMessage mbMessage);

        /// <summary>
        /// Ends the current message
        /// </summary>
        /// <param name="bIncludeCallStack">Include the stack trace in the output buffer</param>
        void CloseMessage(bool bIncludeCallStack);
    }
}
