/*
 * Text buffer that can be read as a string or copied into a TextWriter.
 */
using System.IO;

namespace WelmeLio.Core.Architecture.Logging.Interface
{
    public interface IMessageBuffer
    {
        string GetBuffer();
        void OutputBuffer(TextWriter twTarget);
    }
}
