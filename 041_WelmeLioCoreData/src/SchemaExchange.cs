/*
 * Reads column metadata from database commands and turns it into Table and FieldRecord objects,
 * with GetDataSchema doing this for every table of an OLE DB connection. Each entry point builds
 * or takes a command, SchemaFromCommand runs it in schema-only mode, and ReadSchemaTable maps each
 * row of the reader's schema table to a FieldRecord. Every value is pulled through GetFieldValue,
 * so missing columns, DBNull and mismatched types fall back instead of throwing. The caller's
 * ITypeConverter decides each field's FieldType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data
{
    public static class SchemaExchange
    {

        #region Inventory Existing Database

        /// <summary>
        /// Opens the connection itself and closes it in the finally block, so it must be passed in
        /// closed; Open on an already open connection throws.
        /// </summary>
        public static Entities GetDataSchema(OleDbConnection dbConnSource, ITypeConverter typeConverter)
        {
            Entities entities = new Entities();
            try
            {
                dbConnSource.Open();
                // The restriction array leaves catalog, schema and table name unfiltered and keeps
                // only rows whose table type is "TABLE".
                DataTable dtTables = dbConnSource.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, [null, null, null, "TABLE"]);
                foreach (DataRow drTable in dtTables.Rows)
                {
                    try
                    {
                        Table table = SchemaExchange.FromTable(dbConnSource, (string)drTable["TABLE_NAME"], typeConverter);
                        entities.Tables.Add(table);
                    }
                    catch (Exception)
                    { /* catch silently, system table which cannot be read */ }
                }
            }
            finally
            {
                dbConnSource.Close();
            }
            return entities;
        }

        #endregion

        #region Export Legacy Schema

        /// <summary>
        /// Runs the caller's command without disposing it; the Table is built from the fields
        /// alone, with no source name.
        /// </summary>
        public static Table FromCommand(DbCommand dbCmd, ITypeConverter typeConverter)
        {
            return new Table(SchemaFromCommand(dbCmd, typeConverter));
        }

        public static Table FromTable(IDbConnection dbConn, string strSource, ITypeConverter typeConverter)
        {
            using (IDbCommand dbCmd = dbConn.CreateCommand())
            {
                // Wraps the name in brackets and doubles any ']' inside, so "a]b" becomes SELECT *
                // FROM [a]]b]; a null name gives [].
                dbCmd.CommandText = "SELECT * FROM [" + (strSource ?? string.Empty).Replace("]", "]]") + "]";
                dbCmd.CommandType = CommandType.Text;
                return new Table(strSource, SchemaFromCommand(dbCmd, typeConverter));
            }
        }


        public static Table FromQuery(IDbConnection dbConn, string strSource, ITypeConverter typeConverter)
        {
            using (IDbCommand dbCmd = dbConn.CreateCommand())
            {
                // The query text is run as given, with no quoting.
                dbCmd.CommandText = strSource;
                dbCmd.CommandType = CommandType.Text;
                return new Table(SchemaFromCommand(dbCmd, typeConverter));
            }
        }

        #endregion

        #region Export Entity Schema

        private static List<FieldRecord> SchemaFromCommand(IDbCommand dbCmd, ITypeConverter typeConverter)
        {
            // SchemaOnly returns column metadata without rows, and KeyInfo adds key and uniqueness
            // details such as IsKey to the schema table.
            CommandBehavior commandBehavior = CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo;
            using (IDataReader dr = dbCmd.ExecuteReader(commandBehavior))
            {
                return ReadSchemaTable(dr.GetSchemaTable(), typeConverter);
            }
        }

        private static List<FieldRecord> ReadSchemaTable(DataTable dtSource, ITypeConverter typeConverter)
        {
            List<FieldRecord> lstColumns = [];
            foreach (DataRow drColumn in dtSource.Rows)
            {
                // Fallbacks for missing columns are typeof(string), provider type 0 and the name
                // "String".
                FieldType fldType = typeConverter.ParseType(SchemaExchange.GetFieldValue(dtSource, drColumn, "DataType", typeof(string)), SchemaExchange.GetFieldValue(dtSource, drColumn, "ProviderType", 0), SchemaExchange.GetFieldValue(dtSource, drColumn, "DataTypeName", "String"));
                FieldRecord fldDefinition = new FieldRecord(SchemaExchange.GetFieldValue(dtSource, drColumn, "ColumnName", string.Empty), fldType)
                {
                    Size = SchemaExchange.GetFieldValue(dtSource, drColumn, "ColumnSize", 0),
                    NumericPrecision = SchemaExchange.GetFieldValue<int?>(dtSource, drColumn, "NumericPrecision", default(int?)),
                    NumericScale = SchemaExchange.GetFieldValue<int?>(dtSource, drColumn, "NumericScale", default(int?)),
                    Auto = SchemaExchange.GetFieldValue(dtSource, drColumn, "IsAutoIncrement", false),
                    Identity = SchemaExchange.GetFieldValue(dtSource, drColumn, "IsAutoIncrement", false),
                    AllowNull = SchemaExchange.GetFieldValue(dtSource, drColumn, "AllowDBNull", true),
                    ReadOnly = SchemaExchange.GetFieldValue(dtSource, drColumn, "IsReadOnly", false),
                    Unique = SchemaExchange.GetFieldValue(dtSource, drColumn, "IsUnique", false),
                    Key = SchemaExchange.GetFieldValue(dtSource, drColumn, "IsKey", false)
                };
                // A size of int.MaxValue becomes null, while a DBNull size comes back as 0, since
                // GetFieldValue is called with int here rather than int?.
                if (fldDefinition.Size >= int.MaxValue)
                {
                    fldDefinition.Size = default(int?);
                }

                // A reported 255 is cleared to null, matching the null that a DBNull value already
                // gives.
                fldDefinition.NumericPrecision = fldDefinition.NumericPrecision == 255 ? default(int?) : fldDefinition.NumericPrecision;
                fldDefinition.NumericScale = fldDefinition.NumericScale == 255 ? default(int?) : fldDefinition.NumericScale;

                lstColumns.Add(fldDefinition);
            }
            return lstColumns;
        }

        #endregion

        /// <summary>
        /// Returns tDefault when the column is absent or conversion throws, but default(T) for
        /// DBNull, so a DBNull AllowDBNull reads as false despite the true fallback. Other values
        /// that are not already T go through Convert.ChangeType, using the underlying type for
        /// nullables: a boxed Int16 10 asked for as int? becomes Int32 10.
        /// </summary>
        private static T GetFieldValue<T>(DataTable dataTable, DataRow dataRow, string columnName, T tDefault)
        {
            if (dataTable.Columns.Contains(columnName))
            {
                object value = dataRow[columnName];
                if (value is T typedValue)
                {
                    return typedValue;
                }
                else if (object.Equals(value, DBNull.Value))
                {
                    return default!;
                }
                else
                {
                    try
                    {
                        Type specificType = typeof(T);
                        Type? underlyingType = Nullable.GetUnderlyingType(specificType);

                        if (underlyingType != null)
                        {
                            return (T)Convert.ChangeType(value, underlyingType);
                        }
                        else
                        {
                            return (T)Convert.ChangeType(value, specificType);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return tDefault;
        }

    }
}
