/*
 * Builds SQL text for schema and row operations from table and field descriptions. Create, drop,
 * truncate and index statements pass names through the factory's FormatterField, and the existence
 * and rename queries come from its Dialect. Select, insert, update and delete write field names as
 * given and use parameters named @ plus the field name. With softDelete set, a DateDeleted column
 * marks deleted rows: delete becomes an update of it, insert and update write it as NULL, and the
 * key filter can exclude rows where it is set. Row statements carry no WHERE clause;
 * KeyFilterClause and DeletedFilterClause build the parenthesised conditions separately.
 */
using System;
using System.Text;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Extensions;

namespace WelmeLio.Core.Data.Helper;

public class TableToSql
{
    #region Members

    readonly IDataObjectFactory _dataFactory;
    /// <summary>
    /// False unless given to the second constructor.
    /// </summary>
    readonly bool _softDelete;

    #endregion Members

    #region Public Methods

    public TableToSql(IDataObjectFactory dataObjectFactory)
    {
        _dataFactory = dataObjectFactory;
    }

    public TableToSql(IDataObjectFactory dataObjectFactory, bool softDelete)
    {
        _dataFactory = dataObjectFactory;
        _softDelete = softDelete;
    }

    public string TableExistsStatement(string name)
    {
        return _dataFactory.Dialect.GetTableNameQuery(name);
    }

    public string RenameTableStatement(ITable tblSource, string newName)
    {
        return _dataFactory.Dialect.GetRenameTableQuery(tblSource.Name, newName);
    }

    public string TrunacteTableStatement(string name)
    {
        var sbTableSQL = new StringBuilder();

        sbTableSQL.Append("TRUNCATE TABLE ");
        // ToName applies the dialect's name formatting, and the statement ends with a semicolon
        // and line break.
        sbTableSQL.Append(_dataFactory.FormatterField.ToName(name));
        sbTableSQL.AppendLine(";");

        return sbTableSQL.ToString();
    }

    public string DeleteTableStatement(string name)
    {
        var sbTableSQL = new StringBuilder();

        sbTableSQL.Append("DROP TABLE ");
        sbTableSQL.Append(_dataFactory.FormatterField.ToName(name));
        sbTableSQL.AppendLine(";");

        return sbTableSQL.ToString();
    }

    public string CreateTableStatement(ITable tblSource)
    {
        var sbTableSQL = new StringBuilder();
        var i = 0;
        IField fldTemp;
        var lstKeyFields = new System.Collections.Generic.List<IField>();

        sbTableSQL.Append("CREATE TABLE ");
        sbTableSQL.AppendLine(_dataFactory.FormatterField.ToName(tblSource.Name));
        sbTableSQL.AppendLine("(");

        for (; i < tblSource.Fields.Count; i++)
        {
            fldTemp = tblSource.Fields[i];

            sbTableSQL.Append("\t");
            sbTableSQL.Append(_dataFactory.FormatterField.ToName(fldTemp.Name));
            sbTableSQL.Append(" ");
            sbTableSQL.Append(_dataFactory.FormatterField.FieldDefinition(fldTemp));

            // Identity key fields are left out of the PRIMARY KEY clause; other key fields are
            // collected in field order.
            if (fldTemp.Key & !fldTemp.Identity)
            {
                lstKeyFields.Add(fldTemp);
            }

            // The field joins the key list before this check, so the comma rule sees it. Trace
            // with Id (key, identity), Code (key) and Name: Id and Code get commas because they
            // are not last. Name, though last, gets one too because Code is in the key list, which
            // leaves room for the PRIMARY KEY line. With no non-identity key, the last field has
            // no comma.
            if (i < tblSource.Fields.Count - 1 || lstKeyFields.Count > 0)
            {
                sbTableSQL.Append(",");
            }

            sbTableSQL.AppendLine(string.Empty);
        }

        if (lstKeyFields.Count > 0)
        {
            i = 0;

            sbTableSQL.Append("\tPRIMARY KEY (");

            for (; i < lstKeyFields.Count; i++)
            {
                fldTemp = lstKeyFields[i];

                if (i > 0)
                {
                    sbTableSQL.Append(",");
                }

                sbTableSQL.Append(_dataFactory.FormatterField.ToName(fldTemp.Name));
            }

            sbTableSQL.AppendLine(")");
        }

        // The closing has no trailing line break, unlike the drop and truncate forms.
        sbTableSQL.Append(");");

        return sbTableSQL.ToString();
    }

    public string CreateTableIndexStatement(Schema.Model.Index indexSource)
    {
        var sbTableSQL = new StringBuilder();
        var i = 0;

        sbTableSQL.Append("CREATE ");
        if (indexSource.Unique)
        {
            sbTableSQL.Append("UNIQUE ");
        }

        sbTableSQL.Append("INDEX ");
        // The index name is built by MakeName from the table name and the index name.
        sbTableSQL.Append(_dataFactory.FormatterField.MakeName("index", indexSource.Owner.Table.Name, indexSource.Name));
        sbTableSQL.AppendLine(" ON ");
        sbTableSQL.Append(_dataFactory.FormatterField.ToName(indexSource.Owner.Table.Name));
        sbTableSQL.AppendLine(" (");

        // Columns follow the index's order and are separated by commas without spaces.
        for (; i < indexSource.Count; i++)
        {
            Schema.Model.Field fldTemp = indexSource[i];

            if (i > 0)
            {
                sbTableSQL.Append(",");
            }

            sbTableSQL.Append(_dataFactory.FormatterField.ToName(fldTemp.Name));
        }

        sbTableSQL.Append(");");

        return sbTableSQL.ToString();
    }

    public string MakeInsertIntoStatement(ITable tableTarget, ITable tableSource, string sourceName = null)
    {
        var sbSQL = new StringBuilder();
        var i = 0;
        var lstFields = new System.Collections.Generic.List<IField>();
        IField fldMatch;

        // Only target fields that the source also has, found by name, are copied, in the target's
        // field order. The same list drives both column lists so they line up.
        foreach (IField fldTarget in tableTarget.Fields)
        {
            fldMatch = tableSource.Fields.Find(fldTarget.Name);
            if (fldMatch != null)
            {
                lstFields.Add(fldMatch);
            }
        }

        // Names are wrapped in square brackets here rather than passed through FormatterField.
        sbSQL.AppendLine("INSERT INTO [" + tableTarget.Name + "]");
        sbSQL.AppendLine("(");

        i = 0;
        for (; i < lstFields.Count; i++)
        {
            if (i > 0)
            {
                sbSQL.AppendLine(",");
            }

            sbSQL.Append("\t");
            sbSQL.Append("[");
            sbSQL.Append(lstFields[i].Name);
            sbSQL.Append("]");
        }

        sbSQL.AppendLine();
        sbSQL.AppendLine(")");
        sbSQL.AppendLine("SELECT");

        i = 0;
        for (; i < lstFields.Count; i++)
        {
            if (i > 0)
            {
                sbSQL.AppendLine(",");
            }

            sbSQL.Append("\t");
            sbSQL.Append("[");
            sbSQL.Append(lstFields[i].Name);
            sbSQL.Append("]");
        }

        sbSQL.AppendLine();
        sbSQL.AppendLine("FROM");
        sbSQL.Append("\t");
        // A given sourceName replaces the source table's name here; for example, Orders_old gives
        // FROM [Orders_old], while null or empty uses tableSource.Name.
        sbSQL.AppendLine("[" + (string.IsNullOrEmpty(sourceName) ? tableSource.Name : sourceName) + "];");

        return sbSQL.ToString();
    }

    public string SelectStatement(ITable tblSource)
    {
        var sbTableSQL = new StringBuilder();
        var tableKey = string.Empty;
        var i = 0;

        // Columns are prefixed with tableKey, which is the table name. Example for Orders with Id
        // and Code: SELECT, then Orders.Id, and Orders.Code on tab-indented lines, then FROM and
        // Orders.
        tableKey = tblSource.Name;

        sbTableSQL.AppendLine("SELECT");
        // The foreach casts each field to Schema.Model.Field, so a field of another IField type
        // throws InvalidCastException.
        i = 0; foreach (Schema.Model.Field fldTemp in tblSource.Fields)
        {
            if (i > 0)
            {
                sbTableSQL.AppendLine(",");
            }

            sbTableSQL.Append("\t");
            if (!string.IsNullOrEmpty(tableKey))
            {
                sbTableSQL.Append(tableKey);
                sbTableSQL.Append(".");
            }

            sbTableSQL.Append(fldTemp.Name);

            i++;
        }

        sbTableSQL.AppendLine();
        sbTableSQL.AppendLine("FROM");
        sbTableSQL.Append("\t");
        sbTableSQL.Append(tblSource.Name);
        if (!string.IsNullOrEmpty(tableKey) && string.Compare(tableKey, tblSource.Name, StringComparison.OrdinalIgnoreCase) != 0)
        {
            sbTableSQL.Append(" ");
            sbTableSQL.AppendLine(tableKey);
        }
        else
        {
            sbTableSQL.AppendLine();
        }

        return sbTableSQL.ToString();
    }

    public string UpdateStatement(ITable tblSource)
    {
        var sbTableSQL = new StringBuilder();

        sbTableSQL.AppendLine("UPDATE");
        sbTableSQL.Append("\t");
        sbTableSQL.AppendLine(tblSource.Name);
        sbTableSQL.AppendLine("SET");

        var i = 0; foreach (Schema.Model.Field fldTemp in tblSource.Fields)
        {
            // Fields flagged Auto are not set, and i counts only written fields so commas fall
            // between them.
            if (!fldTemp.Auto)
            {
                if (i > 0)
                {
                    sbTableSQL.AppendLine(",");
                }

                // Under soft delete, an update writes DateDeleted as NULL instead of from a
                // parameter, so saving a row clears its deleted mark. The name must match exactly,
                // case included.
                if (_softDelete && string.Equals(fldTemp.Name, "DateDeleted", StringComparison.Ordinal))
                {
                    sbTableSQL.Append("\t");
                    sbTableSQL.Append(fldTemp.Name);
                    sbTableSQL.Append(" = NULL");
                }
                else
                {
                    sbTableSQL.Append("\t");
                    sbTableSQL.Append(fldTemp.Name);
                    sbTableSQL.Append(" = @");
                    sbTableSQL.Append(fldTemp.Name);
                }

                i++;
            }
        }

        // No WHERE clause is added; KeyFilterClause supplies the key condition.
        sbTableSQL.AppendLine();

        return sbTableSQL.ToString();
    }

    public string InsertStatement(ITable tblSource)
    {
        var sbTableSQL = new StringBuilder();

        sbTableSQL.Append("INSERT INTO ");
        sbTableSQL.AppendLine(tblSource.Name);
        sbTableSQL.AppendLine("(");

        // The column list and the VALUES list use the same IsAuto filter in the same order, so
        // each column lines up with its value. Example with Id auto, plus Code and DateDeleted
        // under soft delete: the columns are Code and DateDeleted, and the values are @Code and
        // NULL.
        var i = 0; foreach (Schema.Model.Field fldTemp in tblSource.Fields)
        {
            if (!fldTemp.IsAuto)
            {
                if (i > 0)
                {
                    sbTableSQL.AppendLine(",");
                }

                sbTableSQL.Append("\t");
                sbTableSQL.Append(fldTemp.Name);

                i++;
            }
        }

        sbTableSQL.AppendLine();
        sbTableSQL.AppendLine(")");
        sbTableSQL.AppendLine("VALUES");
        sbTableSQL.AppendLine("(");

        i = 0; foreach (Schema.Model.Field fldTemp in tblSource.Fields)
        {
            if (!fldTemp.IsAuto)
            {
                if (i > 0)
                {
                    sbTableSQL.AppendLine(",");
                }

                if (_softDelete && string.Equals(fldTemp.Name, "DateDeleted", StringComparison.Ordinal))
                {
                    sbTableSQL.Append("\t");
                    sbTableSQL.Append("NULL");
                }
                else
                {
                    sbTableSQL.Append("\t");
                    sbTableSQL.Append("@");
                    sbTableSQL.Append(fldTemp.Name);
                }

                i++;
            }
        }

        sbTableSQL.AppendLine();

        sbTableSQL.AppendLine(")");

        return sbTableSQL.ToString();
    }

    public string DeleteStatement(ITable tblSource, bool trackItem = false)
    {
        var sbTableSQL = new StringBuilder();

        // Soft delete sets DateDeleted from @DateDeleted, plus DateModified from @DateModified
        // when trackItem is true. Otherwise the statement is a plain DELETE FROM the table.
        // Neither form includes a WHERE clause.
        if (_softDelete)
        {
            sbTableSQL.AppendLine("UPDATE");
            sbTableSQL.Append("\t");
            sbTableSQL.AppendLine(tblSource.Name);
            sbTableSQL.AppendLine("SET");

            sbTableSQL.Append("\t");
            sbTableSQL.Append("DateDeleted");
            sbTableSQL.Append(" = @");
            sbTableSQL.Append("DateDeleted");

            if (trackItem)
            {
                sbTableSQL.Append(", ");
                sbTableSQL.Append("DateModified");
                sbTableSQL.Append(" = @");
                sbTableSQL.Append("DateModified");
            }

            sbTableSQL.AppendLine();
        }
        else
        {
            sbTableSQL.AppendLine("DELETE");
            sbTableSQL.AppendLine("FROM");
            sbTableSQL.Append("\t");
            sbTableSQL.AppendLine(tblSource.Name);
        }

        return sbTableSQL.ToString();
    }

    public string UnDeleteStatement(ITable tblSource, bool trackItem = false)
    {
        var sbTableSQL = new StringBuilder();

        // Without soft delete there is nothing to restore, and an empty string is returned.
        if (_softDelete)
        {
            sbTableSQL.AppendLine("UPDATE");
            sbTableSQL.Append("\t");
            sbTableSQL.AppendLine(tblSource.Name);
            sbTableSQL.AppendLine("SET");

            sbTableSQL.Append("\t");
            sbTableSQL.Append("DateDeleted");
            sbTableSQL.Append(" = NULL");

            if (trackItem)
            {
                sbTableSQL.Append(", ");
                sbTableSQL.Append("DateModified");
                sbTableSQL.Append(" = @");
                sbTableSQL.Append("DateModified");
            }

            sbTableSQL.AppendLine();
        }

        return sbTableSQL.ToString();
    }

    public string KeyFilterClause(ITable tblSource, bool excludeDeleted)
    {
        // The key is the field set from GetRowIDFields.
        return _KeyFilter(tblSource.GetRowIDFields(), excludeDeleted);
    }

    /// <summary>
    /// Written regardless of softDelete, unlike the deleted condition from KeyFilterClause.
    /// </summary>
    public string DeletedFilterClause()
    {
        var sbTableSQL = new StringBuilder();

        sbTableSQL.AppendLine("(");

        sbTableSQL.Append("\t");
        sbTableSQL.Append("DateDeleted");
        sbTableSQL.Append(" IS NULL");
        sbTableSQL.AppendLine();

        sbTableSQL.AppendLine(")");

        return sbTableSQL.ToString();
    }

    private string _KeyFilter(System.Collections.Generic.IEnumerable<IField> enumSelectFields, bool excludeDeleted)
    {
        var sbTableSQL = new StringBuilder();
        System.Collections.Generic.List<IField> lstKeyFields = enumSelectFields != null ? new System.Collections.Generic.List<IField>(enumSelectFields) : null;
        // & on two bools gives the same result as &&, but evaluates both sides.
        if (!lstKeyFields.IsNullOrEmpty() || (_softDelete & excludeDeleted))
        {
            sbTableSQL.AppendLine("(");

            var i = 0;
            if (!lstKeyFields.IsNullOrEmpty())
            {
                foreach (IField fldSearch in lstKeyFields)
                {
                    if (i > 0)
                    {
                        sbTableSQL.AppendLine(" AND");
                    }

                    sbTableSQL.Append("\t");
                    sbTableSQL.Append(fldSearch.Name);
                    sbTableSQL.Append(" = @");
                    sbTableSQL.Append(fldSearch.Name);

                    i++;
                }
            }

            if (_softDelete & excludeDeleted)
            {
                // i counts the conditions already written, so AND appears only between conditions.
                if (i > 0)
                {
                    sbTableSQL.AppendLine(" AND");
                }

                sbTableSQL.Append("\t");
                sbTableSQL.Append("DateDeleted");
                sbTableSQL.Append(" IS NULL");

                i++;
            }

            sbTableSQL.AppendLine();

            sbTableSQL.AppendLine(")");
        }

        return sbTableSQL.ToString();
    }

    #endregion Public Methods
}
