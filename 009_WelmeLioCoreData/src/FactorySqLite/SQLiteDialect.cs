using System;
using WelmeLio.Core.Data.Dialect.Common;
using WelmeLio.Core.Data.Schema.Interfaces;

namespace WelmeLio.Core.Data.FactorySqLite
{
    /// <summary>
    /// Query syntax for SQLite.
    /// </summary>
    public class SQLiteDialect : QueryDialect
    {

        /// <summary>
        /// SQLite returns the new row id only through a separate query, so an identity command is
        /// always used.
        /// </summary>
        readonly bool _bUseIdentityCommand = true;

        /// <summary>
        /// Returns the prefix character that is placed before database entities.
        /// </summary>
        public override char EntityPrefix => '"';

        /// <summary>
        /// Returns the suffix character that is placed after database entities.
        /// </summary>
        public override char EntitySuffix => '"';

        /// <summary>
        /// Returns the prefix character for parameters.
        /// </summary>
        public override string ParameterPrefix => "@";

        /// <summary>
        /// Returns true or false, whether or not the database engine must have an identity command.
        /// </summary>
        public override bool UseIdentityCommand => _bUseIdentityCommand;

        /// <summary>
        /// An empty MaxText means no length suffix is emitted for unbounded text columns.
        /// </summary>
        public override string MaxText => string.Empty;

        #region Formatters
        /// <summary>
        /// Returns a parameter name formatted for the database engine.
        /// </summary>
        /// <param name="strName">The parameter name to be formatted.</param>
        /// <param name="bOriginal">True if the original value needs to be used in the query.</param>
        /// <returns>A parameter name that is formatted to conform to the database engine for its parameter syntax.</returns>
        public override string FormatParameterName(string strName, bool bOriginal)
        {
            // Original values get a separate "@Original_" name so old and new values of the same
            // column can both be bound, e.g. "Id" gives "@Id" and "@Original_Id".
            if (bOriginal)
            {
                return "@Original_" + strName;
            }
            return "@" + strName;
        }

        /// <summary>
        /// The field is ignored; SQLite accepts AUTOINCREMENT only on an INTEGER PRIMARY KEY
        /// column.
        /// </summary>
        public override string IdentityExpression(IField fldIdentity)
        {
            return "PRIMARY KEY AUTOINCREMENT";
        }

        public override string CurrentDateExpression()
        {
            return "DATETIME('now')";
        }

        public override string IfNullExpression(string strNullTest, string strNullValue)
        {
            return "IFNULL(" + strNullTest + "," + strNullValue + ")";
        }

        public override string LengthExpression(string measure)
        {
            return "LENGTH(" + measure + ")";
        }


        #endregion

        #region Metadata Queries

        public override string GetListTableQuery()
        {
            // Schema is always empty because SQLite files have no schema level; internal sqlite_
            // tables are excluded.
            return @"SELECT 
                        '' as Schema,
	                    name as Name,
	                    type as Type
                    FROM 
                        sqlite_master
                    WHERE 
                        type IN ('table','view')  AND 
                        name NOT LIKE 'sqlite_%'";
        }

        public override string GetTableNameQuery(string tableName)
        {
            // Single quotes are doubled because the name is embedded as a string literal, e.g.
            // O'Neil becomes 'O''Neil'.
            return "SELECT name FROM sqlite_master WHERE type='table' AND name='" + tableName?.Replace("'", "''") + "'";
        }

        public override string GetRenameTableQuery(string oldName, string newName)
        {
            // Names are bracket-quoted, so a closing bracket inside a name is doubled to stay
            // inside the quotes.
            return "ALTER TABLE [" + oldName?.Replace("]", "]]") + "] RENAME TO [" + newName?.Replace("]", "]]") + "];";
        }

        #endregion
    }
}
