#region [ Using Directives ]

using System;
using WelmeLio.Core.Architecture.Logging.Components;

#endregion

namespace WelmeLio.Core.Architecture.Logging.Formater
{
  /// <summary>
  /// A message is built in three steps: OpenMessage, then any Write or WriteLine calls, then
  /// CloseMessage. The sinks above always call them in that order before reading the buffer.
  /// </summary>
  public interface IMessageFormater : IMessageBuffer
  {
    /// <summary>
    /// This function opens the message and should be called first followed by
    /// the writes and lastly the call to close the message.
    /// </summary>
    void OpenMessage(LogMessage mbMessage);

    /// <summary>
    /// Check to see if the formater is currently accepting messages.
    /// </summary>
    bool IsMessageOpen();

    /// <summary>
    /// Write text to the formater
    /// </summary>
    void Write(String strText);

    /// <summary>
    /// Write a log message to output
    /// </summary>
    void Write(LogMessage mbMessage);

    /// <summary>
    /// These functions are reassurance functions, normally flush on close and then
    /// on destruction of the object
    /// </summary>
    void WriteLine(String strMessage);

    /// <summary>
    /// The sinks above pass the whole LogMessage through this overload.
    /// </summary>
    void WriteLine(LogMessage mbMessage);

    /// <summary>
    /// This function indicates the closure of the message. The parameter dictates
    /// if the callstackChosen should be included up to the time the function was called.
    /// </summary>
    void CloseMessage(bool bIncludeCallStack);
  }
}
