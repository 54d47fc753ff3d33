/*
 * Exception for a table that is not present, keeping the table name in TableName whichever
 * constructor is used.
 */
using System;

namespace WelmeLio.Core.Data.Exceptions;

public class TableMissingException : ApplicationException
{
    #region Members

    readonly string _tableName;

    #endregion Members

    #region Public Methods

    /// <summary>
    /// Default message example: Orders gives Table Orders missing.
    /// </summary>
    public TableMissingException(string tableName) : base("Table " + tableName + " missing.")
    {
        _tableName = tableName;
    }

    public TableMissingException(string tableName, string message) : base(message)
    {
        _tableName = tableName;
    }

    #endregion Public Methods

    #region Public Properties

    public string TableName => _tableName;

    #endregion Public Properties
}
