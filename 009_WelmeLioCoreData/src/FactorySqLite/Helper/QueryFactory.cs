/*
 * Builds an SQLite query that estimates the stored size of a table by summing a per-row byte count
 * over all its rows. SelectSizeStatement walks the table's fields in order, asks GetSizeExpression
 * for one SQL expression per field, joins these with plus signs inside SUM( ) and adds FROM with
 * the table name. GetSizeExpression picks a byte count by field type, and NullCheck wraps it so a
 * NULL value counts as one byte.
 */
using System;
using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Model;
using System.Data.SQLite;

namespace WelmeLio.Core.Data.FactorySqLite.Helper
{
    public static class QueryFactory
    {
        #region Size Statement
        /// <summary>
        /// Extension on ITable; for an Int32 field Id with no Size and a VarChar field Name it
        /// yields SUM over (CASE WHEN Id IS NULL THEN 1 ELSE 4 END) + (CASE WHEN Name IS NULL THEN
        /// 1 ELSE LENGTH(Name) END), FROM the table name.
        /// </summary>
        public static String SelectSizeStatement(this ITable tblSource)
        {
            StringBuilder lsbSBuilder = new StringBuilder();
            Int32 liCount = 0;

            lsbSBuilder.AppendLine("SELECT");
            lsbSBuilder.AppendLine("SUM");
            lsbSBuilder.AppendLine("(");

            foreach (Field  ftSource in tblSource.Fields)
            {
                // The separator goes before every field except the first, so no plus sign is left
                // dangling before the closing parenthesis.
                if (liCount > 0)
                {
                    lsbSBuilder.AppendLine(" +");
                }

                lsbSBuilder.Append("\t");
                lsbSBuilder.Append(GetSizeExpression(ftSource));
                liCount++;
            }
            lsbSBuilder.AppendLine();
            lsbSBuilder.AppendLine(")");
            lsbSBuilder.AppendLine("FROM");
            lsbSBuilder.Append("\t");
            lsbSBuilder.AppendLine(tblSource.Name);

            return lsbSBuilder.ToString();
        }

        private static String GetSizeExpression(Field ftSource)
        {
            switch (ftSource.FieldType)
            {
                case FieldType.Char:
                case FieldType.NChar:
                case FieldType.NVarChar:
                case FieldType.MemoChar:
                case FieldType.Single:
                case FieldType.Double:
                case FieldType.NMemoChar:
                case FieldType.RevMemoChar:
                case FieldType.RevNMemoChar:
                case FieldType.RevNMemoVChar:
                case FieldType.Digits:
                case FieldType.Inc:
                case FieldType.Word:
                    // These types count two bytes per unit of LENGTH, so a value of length 3 adds
                    // 6.
                    return NullCheck(ftSource.Name, "(LENGTH(" + ftSource.Name + ")*2)");
                case FieldType.VarChar:
                case FieldType.MemoVChar:
                case FieldType.RevMemoVChar:
                case FieldType.Blob:
                    // These types count one byte per unit of LENGTH.
                    return NullCheck(ftSource.Name, "LENGTH(" + ftSource.Name + ")");
                case FieldType.DateTime:
                case FieldType.Date:
                case FieldType.TimeSpan:
                case FieldType.TimeSpanOffset:
                case FieldType.TimeStamp:
                    return NullCheck(ftSource.Name, "8");
                case FieldType.SByte:
                case FieldType.Byte:
                    // A set Size overrides the default width, so Size 3 gives "3" and no Size
                    // gives "1".
                    return NullCheck(ftSource.Name, ftSource.Size.GetValueOrDefault(1).ToString());
                case FieldType.Int16:
                case FieldType.UInt16:
                    return NullCheck(ftSource.Name, ftSource.Size.GetValueOrDefault(2).ToString());
                case FieldType.Int32:
                case FieldType.UInt32:
                    return NullCheck(ftSource.Name, ftSource.Size.GetValueOrDefault(4).ToString());
                case FieldType.Int64:
                case FieldType.UInt64:
                    return NullCheck(ftSource.Name, ftSource.Size.GetValueOrDefault(8).ToString());
                case FieldType.Boolean:
                    return NullCheck(ftSource.Name, "1");
                default:
                    // Field types not listed yield an empty term in the sum.
                    return String.Empty;
            }
        }

        private static String NullCheck(String fileName, String value)
        {
            // The value text is placed in the SQL as is, so it may be a constant or an expression.
            return "(CASE WHEN " + fileName + " IS NULL THEN 1 ELSE " + value + " END)";
        }
        #endregion // Size Statement
    }
}
