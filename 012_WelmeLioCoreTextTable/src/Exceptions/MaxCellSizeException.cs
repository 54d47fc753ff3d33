/*
 * Exception for an oversized cell; the size passed to the second constructor is exposed through
 * Size, which reads -1 otherwise.
 */
using System;

namespace WelmeLio.Core.TextTable.Exceptions
{
  public class MaxCellSizeException : ApplicationException
  {
    private readonly int _intSize = -1;

    public MaxCellSizeException(string strMessage) : base(strMessage)
    {
    }

    public MaxCellSizeException(string strMessage, int intSize) : base(strMessage)
    {
      _intSize = intSize;
    }

    public int Size { get { return _intSize; } }
  }
}
