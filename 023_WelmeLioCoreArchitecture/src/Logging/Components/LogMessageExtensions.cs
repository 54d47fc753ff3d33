/*
 * Adds a WriteException extension that writes an exception's full ToString text to a LogMessage as
 * one line.
 */
#region [ Using Directives ]

using System;

#endregion

namespace WelmeLio.Core.Architecture.Logging.Components
{
  public static class LogMessageExtensions
  {
    public static void WriteException(this LogMessage lmTarget, Exception expError)
    {
      lmTarget.WriteLine(expError.ToString());
    }
  }
}
