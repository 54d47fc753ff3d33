/*
 * Formatter contract: a message is opened, written as text or nested messages, and closed with an
 * optional call stack. The buffered result is read as a string or copied to a TextWriter.
 */
using WelmeLio.Core.Logging.Components;
using System.IO;

namespace WelmeLio.Core.Logging.Formater
{
    public interface IMessageBuffer
    {
        string              GetBuffer();
        void                OutputBuffer(TextWriter twTarget);
    }

    public interface IMessageFormater : IMessageBuffer
    {
        void                OpenMessage(LogMessage mbMessage);
        bool                IsMessageOpen();

        void                Write(string strText);
        void                Write(LogMessage mbMessage);
        void                WriteLine(string strMessage);
        void                WriteLine(LogMessage mbMessage);
        void                CloseMessage(bool bIncludeCallStack);
    }
}
