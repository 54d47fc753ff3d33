/*
 * Exception for a table that already exists, keeping the table name in TableName whichever
 * constructor is used.
 */
using System;

namespace WelmeLio.Core.Data.Exceptions;

public class TableExistingException : ApplicationException
{
    #region Members

    readonly string _tableName;

    #endregion Members

    #region Public Methods

    /// <summary>
    /// Default message example: Orders gives Table Orders already exists.
    /// </summary>
    public TableExistingException(string tableName) : base("Table " + tableName + " already exists.")
    {
        _tableName = tableName;
    }

    /// <summary>
    /// A custom message replaces the default text, but the name is still stored.
    /// </summary>
    public TableExistingException(string tableName, string message) : base(message)
    {
        _tableName = tableName;
    }

    #endregion Public Methods

    #region Public Properties

    public string TableName => _tableName;

    #endregion Public Properties
}
