/*
 * Supplies SQL Server syntax to the shared QueryDialect: bracketed identifiers, '@' parameters, 0x
 * binary literals, built-in function names, and catalog queries over INFORMATION_SCHEMA and
 * sp_rename.
 */
using System;
using WelmeLio.Core.Data.Dialect.Common;
using WelmeLio.Core.Data.FactorySql.Helper;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Interfaces;

#pragma warning disable IDE0130

namespace WelmeLio.Core.Data.FactorySql
{
    public class SqlServerDialect : QueryDialect
    {
        public override char EntityPrefix
        {
            get { return '['; }
        }

        public override char EntitySuffix
        {
            get { return ']'; }
        }

        public override string ParameterPrefix
        {
            get { return "@"; }
        }

        /// <summary>
        /// Binary literals take the 0x form, such as 0x0AFF.
        /// </summary>
        public override string BinaryPrefix
        {
            get { return "0x"; }
        }

        public override string BinarySuffix
        {
            get { return string.Empty; }
        }

        public override bool UseIdentityCommand
        {
            get { return _bUseIdentityCommand; }
        }

        public override string FormatParameterName(string strName, bool bOriginal)
        {
            if (bOriginal)
            {
                return "@Original_" + strName;
            }
            else
            {
                return "@" + strName;
            }
        }

        /// <summary>
        /// The field argument is ignored; the fixed text makes the column both the identity and the
        /// primary key.
        /// </summary>
        public override string IdentityExpression(IField fldIdentity)
        {
            return "IDENTITY PRIMARY KEY";
        }

        public override string CurrentDateExpression()
        {
            return "GetDate()";
        }

        public override string IfNullExpression(string strNullTest, string strNullValue)
        {
            return "ISNULL(" + strNullTest + "," + strNullValue + ")";
        }

        public override string LengthExpression(string measure)
        {
            return "LEN(" + measure + ")";
        }

        /// <summary>
        /// Lists tables and views across all schemas, and every TABLE_TYPE other than 'VIEW' is
        /// reported as 'TABLE'.
        /// </summary>
        public override string GetListTableQuery()
        =>@"SELECT
                        [Schema] = TABLE_SCHEMA,
	                    Name = TABLE_NAME,
	                    Type = CASE WHEN TABLE_TYPE = 'VIEW' THEN 'VIEW' ELSE 'TABLE' END
                    FROM
                        INFORMATION_SCHEMA.TABLES";

        /// <summary>
        /// Matches base tables only, not views, and returns a row only when the name exists.
        /// ToEscapedString doubles quotes so the name stays inside the literal.
        /// </summary>
        public override string GetTableNameQuery(string tableName)
        => "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME='" + tableName.ToEscapedString() + "'";

        /// <summary>
        /// Both names are quote-escaped and placed inside string literals passed to sp_rename.
        /// </summary>
        public override string GetRenameTableQuery(string oldName, string newName)
        =>"EXEC sp_rename '" + oldName.ToEscapedString() + "', '" + newName.ToEscapedString() + "';";

        private readonly bool _bUseIdentityCommand = true;
    }
}
