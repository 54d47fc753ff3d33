/*
 * Builds SQL text from schema objects and runs nothing itself. The DDL builders (create, drop,
 * truncate, rename, table-exists, index, copy insert) format names through the factory's field
 * formatter or dialect, or in square brackets. The DML builders (select, insert, update, delete,
 * key filters) write names as they are and use parameters named "@" plus the field name. The
 * soft-delete flag, fixed at construction, turns deletes into updates of a DateDeleted column,
 * writes NULL to that column on insert and update, and lets key filters add "DateDeleted IS NULL".
 */
using WelmeLio.Core.Data.Persistance.Dialect.Interface;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Data.Persistance.Helper
{
  public class TableToSql
  {
    // Fields
    private readonly IDataObjectFactory _dataFactory;
    /// <summary>
    /// Stays false when the one-argument constructor is used.
    /// </summary>
    private readonly bool _softDelete;

    // Methods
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
      // The dialect supplies the query text, so its form depends on the database.
      return _dataFactory.Dialect.GetTableNameQuery(name);
    }

    public string RenameTableStatement(ITable tblSource, string newName)
    {
      return _dataFactory.Dialect.GetRenameTableQuery(tblSource.Name, newName);
    }

    public string TrunacteTableStatement(string name)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("TRUNCATE TABLE ");
      // The formatter produces the table name as it appears in the statement.
      stringBuilder.Append(_dataFactory.FormatterField.ToName(name));
      stringBuilder.AppendLine(";");
      return stringBuilder.ToString();
    }

    public string DeleteTableStatement(string name)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("DROP TABLE ");
      stringBuilder.Append(_dataFactory.FormatterField.ToName(name));
      stringBuilder.AppendLine(";");
      return stringBuilder.ToString();
    }

    public string CreateTableStatement(ITable tblSource)
    {
      StringBuilder stringBuilder = new StringBuilder();
      int i = 0;
      List<IField> list = new List<IField>();
      stringBuilder.Append("CREATE TABLE ");
      stringBuilder.AppendLine(_dataFactory.FormatterField.ToName(tblSource.Name));
      stringBuilder.AppendLine("(");
      // Each column line is the formatted name followed by the formatter's type definition for
      // that field.
      for (; i < tblSource.Fields.Count; i++)
      {
        IField field = tblSource.Fields[i];
        stringBuilder.Append("\t");
        stringBuilder.Append(_dataFactory.FormatterField.ToName(field.Name));
        stringBuilder.Append(" ");
        stringBuilder.Append(_dataFactory.FormatterField.FieldDefinition(field));
        // Identity key fields are left out of the PRIMARY KEY clause; only other key fields are
        // listed there.
        if (field.Key && !field.Identity)
        {
          list.Add(field);
        }
        // Adds a comma after every column except the last, and after the last as well once a key
        // field has been collected, because a PRIMARY KEY line follows. Example: fields Id (key,
        // not identity) and Name both get a comma, then "PRIMARY KEY (Id)" comes after them.
        if (i < tblSource.Fields.Count - 1  ||  list.Count > 0)
        {
          stringBuilder.Append(",");
        }
        stringBuilder.AppendLine(string.Empty);
      }
      if (list.Count > 0)
      {
        int j = 0;
        stringBuilder.Append("\tPRIMARY KEY (");
        for (; j < list.Count; j++)
        {
          IField field = list[j];
          if (j > 0)
          {
            stringBuilder.Append(",");
          }
          stringBuilder.Append(_dataFactory.FormatterField.ToName(field.Name));
        }
        stringBuilder.AppendLine(")");
      }
      stringBuilder.Append(");");
      return stringBuilder.ToString();
    }

    public string CreateTableIndexStatement(Index indexSource)
    {
      StringBuilder stringBuilder = new StringBuilder();
      int i = 0;
      stringBuilder.Append("CREATE ");
      if (indexSource.Unique)
      {
        stringBuilder.Append("UNIQUE ");
      }
      stringBuilder.Append("INDEX ");
      // The index name comes from the formatter's MakeName, built from "index", the table name and
      // the index name.
      stringBuilder.Append(_dataFactory.FormatterField.MakeName("index", indexSource.Owner.Table.Name, indexSource.Name));
      stringBuilder.AppendLine(" ON ");
      stringBuilder.Append(_dataFactory.FormatterField.ToName(indexSource.Owner.Table.Name));
      stringBuilder.AppendLine(" (");
      for (; i < indexSource.Count; i++)
      {
        Field field = indexSource[i];
        if (i > 0)
        {
          stringBuilder.Append(",");
        }
        stringBuilder.Append(_dataFactory.FormatterField.ToName(field.Name));
      }
      stringBuilder.Append(");");
      return stringBuilder.ToString();
    }

    public string MakeInsertIntoStatement(ITable tableTarget, ITable tableSource, string sourceName = null)
    {
      StringBuilder stringBuilder = new StringBuilder();
      int i = 0;
      List<IField> list = new List<IField>();
      // Copies only the fields found in both tables, in the target's field order and with the
      // source field's name; with no common fields both column lists are empty.
      foreach (IField targetField in tableTarget.Fields)
      {
        IField field = tableSource.Fields.Find(targetField.Name);
        if (field != null)
        {
          list.Add(field);
        }
      }
      stringBuilder.AppendLine("INSERT INTO [" + tableTarget.Name + "]");
      stringBuilder.AppendLine("(");

      i = 0;
      for (; i < list.Count; i++)
      {
        if (i > 0)
        {
          stringBuilder.AppendLine(",");
        }
        stringBuilder.Append("\t");
        stringBuilder.Append("[");
        stringBuilder.Append(list[i].Name);
        stringBuilder.Append("]");
      }
      stringBuilder.AppendLine();
      stringBuilder.AppendLine(")");
      stringBuilder.AppendLine("SELECT");
      i = 0;
      for (; i < list.Count; i++)
      {
        if (i > 0)
        {
          stringBuilder.AppendLine(",");
        }
        stringBuilder.Append("\t");
        stringBuilder.Append("[");
        stringBuilder.Append(list[i].Name);
        stringBuilder.Append("]");
      }
      stringBuilder.AppendLine();
      stringBuilder.AppendLine("FROM");
      stringBuilder.Append("\t");
      // When sourceName is null or empty, the source table's name is used in the FROM clause.
      stringBuilder.AppendLine("[" + (string.IsNullOrEmpty(sourceName) ? tableSource.Name : sourceName) + "];");
      return stringBuilder.ToString();
    }
    public string SelectStatement(ITable tblSource)
    {
      StringBuilder strBldSelect = new StringBuilder();
      string strAlias = string.Empty;
      int i = 0;

      // The alias is always the table name, so each column is written as "Table.Column", the
      // comparison below finds them equal, and the FROM line ends with the bare table name.
      strAlias = tblSource.Name;
      strBldSelect.AppendLine("SELECT");
      i = 0;
      // Every element of Fields must be a Field, or the foreach cast throws.
      foreach (Field fldPrimary in tblSource.Fields)
      {
        if (i > 0)
        {
          strBldSelect.AppendLine(",");
        }
        strBldSelect.Append("\t");
        if (!string.IsNullOrEmpty(strAlias))
        {
          strBldSelect.Append(strAlias);
          strBldSelect.Append(".");
        }
        strBldSelect.Append(fldPrimary.Name);
        i++;
      }
      strBldSelect.AppendLine();
      strBldSelect.AppendLine("FROM");
      strBldSelect.Append("\t");
      strBldSelect.Append(tblSource.Name);
      if (!string.IsNullOrEmpty(strAlias) && string.Compare(strAlias, tblSource.Name, StringComparison.OrdinalIgnoreCase) != 0)
      {
        strBldSelect.Append(" ");
        strBldSelect.AppendLine(strAlias);
      }
      else
      {
        strBldSelect.AppendLine();
      }
      return strBldSelect.ToString();
    }

    public string UpdateStatement(ITable tblSource)
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("UPDATE");
      sb.Append("\t");
      sb.AppendLine(tblSource.Name);
      sb.AppendLine("SET");

      int iFieldCount = 0;
      foreach (Field fldPrimary in tblSource.Fields)
      {
        // Auto fields are not written, so they get no SET entry and need no parameter.
        if (fldPrimary.Auto)
        {
          continue;
        }
        if (iFieldCount > 0)
        {
          sb.AppendLine(",");
        }
        // In soft-delete mode the update clears DateDeleted, so the updated row ends up not
        // deleted; the name match is case-sensitive.
        if (_softDelete && fldPrimary.Name == "DateDeleted")
        {
          sb.Append("\t");
          sb.Append(fldPrimary.Name);
          sb.Append(" = NULL");
        }
        else
        {
          sb.Append("\t");
          sb.Append(fldPrimary.Name);
          // Example: a field Name gives "Name = @Name". No WHERE clause is emitted here.
          sb.Append(" = @");
          sb.Append(fldPrimary.Name);
        }
        iFieldCount++;
      }
      sb.AppendLine();
      return sb.ToString();
    }

    public string InsertStatement(ITable tblSource)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("INSERT INTO ");
      sb.AppendLine(tblSource.Name);
      sb.AppendLine("(");

      int iFieldCount = 0;
      foreach (Field fldPrimary in tblSource.Fields)
      {
        // Both loops must skip the same IsAuto fields so that the column list and the values list
        // line up one for one.
        if (fldPrimary.IsAuto)
        {
          continue;
        }
        if (iFieldCount > 0)
        {
          sb.AppendLine(",");
        }
        sb.Append("\t");
        sb.Append(fldPrimary.Name);
        iFieldCount++;
      }
      sb.AppendLine();

      sb.AppendLine(")");
      sb.AppendLine("VALUES");
      sb.AppendLine("(");

      iFieldCount = 0;
      foreach (Field fldPrimary in tblSource.Fields)
      {
        if (fldPrimary.IsAuto)
        {
          continue;
        }
        if (iFieldCount > 0)
        {
          sb.AppendLine(",");
        }

        // Writes a NULL literal for DateDeleted instead of a parameter, so no @DateDeleted is
        // needed on insert.
        if (_softDelete && fldPrimary.Name == "DateDeleted")
        {
          sb.Append("\t");
          sb.Append("NULL");
        }
        else
        {
          sb.Append("\t");
          sb.Append("@");
          sb.Append(fldPrimary.Name);
        }
        iFieldCount++;
      }
      sb.AppendLine();

      sb.AppendLine(")");
      return sb.ToString();
    }

    public string DeleteStatement(ITable tblSource, bool trackItem = false)
    {
      StringBuilder sb = new StringBuilder();
      // In soft-delete mode the statement sets DateDeleted from a parameter, and DateModified too
      // when trackItem is true. Otherwise it is a plain DELETE FROM. Neither form has a WHERE
      // clause.
      if (_softDelete)
      {
        sb.AppendLine("UPDATE");
        sb.Append("\t");
        sb.AppendLine(tblSource.Name);
        sb.AppendLine("SET");
        sb.Append("\t");
        sb.Append("DateDeleted");
        sb.Append(" = @");
        sb.Append("DateDeleted");
        if (trackItem)
        {
          sb.Append(", ");
          sb.Append("DateModified");
          sb.Append(" = @");
          sb.Append("DateModified");
        }
        sb.AppendLine();
      }
      else
      {
        sb.AppendLine("DELETE");
        sb.AppendLine("FROM");
        sb.Append("\t");
        sb.AppendLine(tblSource.Name);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Clears DateDeleted, and sets DateModified when trackItem is true; without soft delete this
    /// returns an empty string.
    /// </summary>
    public string UnDeleteStatement(ITable tblSource, bool trackItem = false)
    {
      StringBuilder sb = new StringBuilder();
      if (_softDelete)
      {
        sb.AppendLine("UPDATE");
        sb.Append("\t");
        sb.AppendLine(tblSource.Name);
        sb.AppendLine("SET");
        sb.Append("\t");
        sb.Append("DateDeleted");
        sb.Append(" = NULL");
        if (trackItem)
        {
          sb.Append(", ");
          sb.Append("DateModified");
          sb.Append(" = @");
          sb.Append("DateModified");
        }
        sb.AppendLine();
      }
      return sb.ToString();
    }

    public string KeyFilterClause(ITable tblSource, bool excludeDeleted)
    {
      // The row-ID fields come from the table's GetRowIDFields extension.
      return this._KeyFilter(tblSource.GetRowIDFields(), excludeDeleted);
    }

    /// <summary>
    /// Returns the DateDeleted IS NULL block whether or not soft delete is on.
    /// </summary>
    public string DeletedFilterClause()
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("(");
      sb.Append("\t");
      sb.Append("DateDeleted");
      sb.Append(" IS NULL");
      sb.AppendLine();
      sb.AppendLine(")");
      return sb.ToString();
    }

    private string _KeyFilter(IEnumerable<IField> enumSelectFields, bool excludeDeleted)
    {
      StringBuilder sb = new StringBuilder();
      List<IField> list = ((enumSelectFields != null) ? enumSelectFields.ToList<IField>() : null);
      if ((!list.IsNullOrEmpty() || (_softDelete && excludeDeleted)))
      {
        sb.AppendLine("(");
        int iFieldCount = 0;
        if (!list.IsNullOrEmpty())
        {
          foreach (IField iField in list)
          {
            if (iFieldCount > 0)
            {
              sb.AppendLine(" AND");
            }
            sb.Append("\t");
            sb.Append(iField.Name);
            sb.Append(" = @");
            sb.Append(iField.Name);
            iFieldCount++;
          }
        }
        if (_softDelete && excludeDeleted)
        {
          // The AND is needed only when key conditions come before the deleted condition.
          if (iFieldCount > 0)
          {
            sb.AppendLine(" AND");
          }
          sb.Append("\t");
          sb.Append("DateDeleted");
          sb.Append(" IS NULL");
          iFieldCount++;
        }
        sb.AppendLine();
        sb.AppendLine(")");
        return sb.ToString();
      }
      return sb.ToString();
    }

  }
}
