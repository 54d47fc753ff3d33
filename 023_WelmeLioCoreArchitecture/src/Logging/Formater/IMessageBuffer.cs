#region [ Using Directives ]

using System;
using System.IO;

#endregion

namespace WelmeLio.Core.Architecture.Logging.Formater
{
  /// <summary>
  /// Gives access to the text a formatter has gathered for the current message.
  /// </summary>
  public interface IMessageBuffer
  {
    /// <summary>
    /// Indicates the formater to return all text it has accumulted up to this
    /// point into a buffer.
    /// </summary>
    String GetBuffer();

    /// <summary>
    /// Indicates the fromater to output the text message into the supplied text
    /// writer object.
    /// </summary>
    void OutputBuffer(TextWriter twTarget);
  }
}
