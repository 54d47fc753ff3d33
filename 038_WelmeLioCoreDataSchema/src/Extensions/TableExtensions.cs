/*
 * Compares table and index definitions and builds SELECT text from an ITable. The comparisons walk
 * fields and indexes by position, so the same fields in another order count as a difference. Names
 * are compared case-insensitively, and types only by the category from GetFieldOrientation(false),
 * so NVarChar against NText is not a difference. The SELECT builders emit names unquoted, one per
 * line, separated by commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Schema.Extensions
{
    public static class TableExtensions
    {
        /// <summary>
        /// Any null argument reports a difference, even when both are null, unlike
        /// IsIndexDifferent. Nullability is compared, but size, precision and key flags are not.
        /// </summary>
        public static bool IsDifferent(this ITable tableSource, ITable tableComp)
        {
            if ((tableSource == null) || (tableComp == null))
                return true;

            if (tableSource.Fields.Count != tableComp.Fields.Count)
                return true;

            for (int intField = 0; intField < tableSource.Fields.Count; intField++)
            {
                var fldL = tableSource.Fields[intField];
                var fldR = tableComp.Fields[intField];
                if (
                    !string.Equals(fldL.Name, fldR.Name, StringComparison.OrdinalIgnoreCase) ||
                    (fldL.FieldType.GetFieldOrientation(false) != fldR.FieldType.GetFieldOrientation(false)) ||
                    (fldL.AllowNull != fldR.AllowNull)
                )
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Verify the indexes are the same.
        /// </summary>
        public static bool IsIndexDifferent(this IndexCollection indexColSource, IndexCollection indexColComp)
        {
            if ((null == indexColSource) && (null == indexColComp))
                return false;

            if ((null == indexColSource) || (null == indexColComp))
                return true;

            if (indexColSource.Count != indexColComp.Count)
                return true;

            // Each index pair must match on name, uniqueness and field count, then each field pair
            // on name and type category; nullability is not checked here.
            for (int intIndex = 0; intIndex < indexColSource.Count; intIndex++)
            {
                Model.Index ixL = indexColSource[intIndex];
                Model.Index ixR = indexColComp[intIndex];

                if (
                    !string.Equals(ixL.Name, ixR.Name, StringComparison.OrdinalIgnoreCase) || 
                    ixL.Unique != ixR.Unique
                )
                    return true;

                if (ixL.Count != ixR.Count)
                    return true;

                for (int intField = 0; intField < ixL.Count; intField++)
                {
                    var fldL = ixL[intField];
                    var fldR = ixR[intField];
                    if (
                        !string.Equals(fldL.Name, fldR.Name, StringComparison.OrdinalIgnoreCase) ||
                        (fldL.FieldType.GetFieldOrientation(false) != fldR.FieldType.GetFieldOrientation(false))
                        )
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This is a lazy iterator: fields are read only as the caller enumerates, so a null
        /// tableSource throws on the first MoveNext rather than at the call.
        /// </summary>
        public static IEnumerable<IField> GetRowIDFields(this ITable tableSource)
        {
            for (int intField = 0; intField < tableSource.Fields.Count; intField++)
            {
                if (tableSource.Fields[intField].IsIdentifier)
                    yield return tableSource.Fields[intField];
            }
        }

        /// <summary>
        /// For example, fields Id and Name on table People give the lines "SELECT", tab "Id,", tab
        /// "Name", "FROM", tab "People". With no fields, the column list is simply empty.
        /// </summary>
        public static string MakeSelectStatment(this ITable tableSource)
        {
            StringBuilder sbStatement = new StringBuilder();

            // Collect list of columns
            sbStatement.AppendLine("SELECT");

            // Start with all as a default.
            for (int intField = 0; intField < tableSource.Fields.Count; intField++)
            {
                if (intField > 0)
                    sbStatement.AppendLine(",");

                sbStatement.Append("\t");
                sbStatement.Append(tableSource.Fields[intField].Name);
            }
            sbStatement.AppendLine();

            sbStatement.AppendLine("FROM");
            sbStatement.Append("\t");
            sbStatement.AppendLine(tableSource.Name);

            return sbStatement.ToString();
        }

        /// <summary>
        /// Asking for Text excludes Text and NText columns, because with true they classify as
        /// LargeText.
        /// </summary>
        public static string MakeSelectStatment(this ITable tableSource, FieldTypeOrientation ftoOrientation)
        {
            StringBuilder sbStatement = new StringBuilder();
            int intFieldCount = 0;

            // Collect list of columns
            sbStatement.AppendLine("SELECT");

            for (int intField = 0; intField < tableSource.Fields.Count; intField++)
            {
                if (tableSource.Fields[intField].FieldType.GetFieldOrientation(true) == ftoOrientation)
                {
                    if (intFieldCount > 0)
                        sbStatement.AppendLine(",");

                    sbStatement.Append("\t");
                    sbStatement.Append(tableSource.Fields[intField].Name);
                    intFieldCount++;
                }
            }
            sbStatement.AppendLine();

            sbStatement.AppendLine("FROM");
            sbStatement.Append("\t");
            sbStatement.AppendLine(tableSource.Name);

            // A query with no matching column is discarded and an empty string is returned
            // instead, which callers can test for.
            if (0 == intFieldCount)
                return string.Empty;

            return sbStatement.ToString();
        }
    }
}
