using System;

namespace WelmeLio.Core.Threading.Extras
{
  /// <summary>
  /// Manages error event arguments for Thread and Common.Thread
  /// </summary>
  public class ThreadErrorEventArgs : EventArgs
  {
    private readonly Exception _expError;

    /// <summary>
    /// Created only inside the library; the wrapped exception is fixed for the lifetime of the
    /// args.
    /// </summary>
    internal ThreadErrorEventArgs(Exception expError)
    {
      _expError = expError;
    }

    /// <summary>
    /// Manages the exception to report
    /// </summary>
    public Exception Error
    {
      get { return _expError; }
    }
  }
}
