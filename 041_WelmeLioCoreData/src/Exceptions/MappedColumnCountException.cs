/*
 * Exception that carries a column count alongside its message, read back through ColumnCount
 * whichever constructor is used.
 */
using System;

namespace WelmeLio.Core.Data.Exceptions;

public class MappedColumnCountException : ApplicationException
{
    #region Members

    readonly int _columnCount;

    #endregion Members

    #region Public Methods

    /// <summary>
    /// The default message puts the count into a table-missing text; for example, 3 gives Table 3
    /// missing.
    /// </summary>
    public MappedColumnCountException(int columnCount) : base(string.Format("Table {0} missing.", columnCount))
    {
        _columnCount = columnCount;
    }

    public MappedColumnCountException(int columnCount, string message) : base(message)
    {
        _columnCount = columnCount;
    }

    #endregion Public Methods

    #region Public Properties

    public int ColumnCount => _columnCount;

    #endregion Public Properties
}
