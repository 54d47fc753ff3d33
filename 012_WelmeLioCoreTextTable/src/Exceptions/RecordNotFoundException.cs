/*
 * Exception for a record that cannot be found; the node count passed to the second constructor is
 * exposed through NodeCount, which reads -1 otherwise.
 */
using System;

namespace WelmeLio.Core.TextTable.Exceptions
{
  public class RecordNotFoundException : ApplicationException
  {
    private readonly int _intNodeCount = -1;

    public RecordNotFoundException(string strMessage) : base(strMessage)
    {
    }

    public RecordNotFoundException(string strMessage, int intNodeCount) : base(strMessage)
    {
      _intNodeCount = intNodeCount;
    }

    public int NodeCount { get { return _intNodeCount; } }
  }
}
