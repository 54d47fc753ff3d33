/*
 * Reads database schema into the schema model. GetDataSchema opens an OLE DB connection, lists its
 * tables, builds a Table for each through FromTable, and closes the connection in a finally block.
 * FromTable, FromQuery and FromCommand run a command with SchemaOnly and KeyInfo, so only column
 * metadata is fetched. ReadSchemaTable then maps each row of the reader's schema table to a
 * FieldRecord, converting type data through ITypeConverter. GetFieldValue falls back to defaults
 * when a schema column is missing or cannot be converted.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Collections.Generic;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Persistance.Dialect.Interface;

namespace WelmeLio.Core.Data.Persistance
{
    public static class SchemaExchange
    {
        public static WelmeLio.Core.Data.Schema.Shared.Entities GetDataSchema(OleDbConnection dbConnSource, ITypeConverter typeConverter)
        {
            WelmeLio.Core.Data.Schema.Shared.Entities e;
            checked
            {
                e = new WelmeLio.Core.Data.Schema.Shared.Entities();
                try
                {
                    dbConnSource.Open();
                    int firstRow = 0;
                    // The four restrictions are catalog, schema, table name and table type; the
                    // nulls leave the first three open and only rows of type "TABLE" are returned.
                    DataRowCollection rows = dbConnSource.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[]
                    {
            null,
            null,
            null,
            "TABLE"
                    }).Rows;
                    int lastRow = rows.Count - 1;
                    for (int i = firstRow; i <= lastRow; i++)
                    {
                        // A table whose schema cannot be read is skipped, so the result lacks it
                        // and no error is raised.
                        try
                        {
                            string strSource = (string)rows[i]["TABLE_NAME"];
                            Table value = SchemaExchange.FromTable(dbConnSource, strSource, typeConverter);
                            e.Tables.Add(value);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                finally
                {
                    // Closes the connection even when Open or the table listing throws; those
                    // exceptions still reach the caller.
                    dbConnSource.Close();
                }
                return e;
            }
        }

        public static Table FromCommand(DbCommand dbCmd, ITypeConverter typeConverter)
        {
            // Builds a table with no name; ExecuteReader requires the command's connection to be
            // open.
            return new Table(SchemaExchange.SchemaFromCommand(dbCmd, typeConverter));
        }

        public static Table FromTable(IDbConnection dbConn, string strSource, ITypeConverter typeConverter)
        {
            checked
            {
                Table result;
                using (IDbCommand dbCommand = dbConn.CreateCommand())
                {
                    // The name goes in brackets with each ']' doubled, so "a]b" gives [a]]b]; a
                    // null name gives empty brackets.
                    dbCommand.CommandText = "SELECT * FROM [" + (strSource ?? string.Empty).Replace("]", "]]") + "]";
                    dbCommand.CommandType = CommandType.Text;
                    result = new Table(strSource, SchemaExchange.SchemaFromCommand(dbCommand, typeConverter));
                }
                return result;
            }
        }

        public static Table FromQuery(IDbConnection dbConn, string strSource, ITypeConverter typeConverter)
        {
            checked
            {
                Table result;
                using (IDbCommand dbCommand = dbConn.CreateCommand())
                {
                    dbCommand.CommandText = strSource;
                    dbCommand.CommandType = CommandType.Text;
                    result = new Table(SchemaExchange.SchemaFromCommand(dbCommand, typeConverter));
                }
                return result;
            }
        }

        private static List<FieldRecord> SchemaFromCommand(IDbCommand dbCmd, ITypeConverter typeConverter)
        {
            checked
            {
                List<FieldRecord> result;
                // SchemaOnly returns column information without rows, and KeyInfo adds key data so
                // that IsKey is filled in.
                using (IDataReader dataReader = dbCmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
                {
                    result = SchemaExchange.ReadSchemaTable(dataReader.GetSchemaTable(), typeConverter);
                }
                return result;
            }
        }

        private static List<FieldRecord> ReadSchemaTable(DataTable dtSource, ITypeConverter typeConverter)
        {
            List<FieldRecord> list = new List<FieldRecord>();
            foreach (DataRow dataRow in dtSource.Rows)
            {
                // When the schema table lacks these columns, the defaults are string, 0 and
                // "String".
                FieldType fieldType = typeConverter.ParseType(SchemaExchange.GetFieldValue<Type>(dtSource, dataRow, "DataType", typeof(string)), SchemaExchange.GetFieldValue<int>(dtSource, dataRow, "ProviderType", 0), SchemaExchange.GetFieldValue<string>(dtSource, dataRow, "DataTypeName", "String"));
                FieldRecord fieldRecord = new FieldRecord(SchemaExchange.GetFieldValue<string>(dtSource, dataRow, "ColumnName", string.Empty), fieldType);
                // A DBNull ColumnSize gives 0, not null, because GetFieldValue returns default(T)
                // for DBNull.
                int? size = new int?(SchemaExchange.GetFieldValue<int>(dtSource, dataRow, "ColumnSize", 0));
                fieldRecord.Size = size;
                fieldRecord.NumericPrecision = SchemaExchange.GetFieldValue<int?>(dtSource, dataRow, "NumericPrecision", null);
                fieldRecord.NumericScale = SchemaExchange.GetFieldValue<int?>(dtSource, dataRow, "NumericScale", null);
                fieldRecord.Auto = SchemaExchange.GetFieldValue<bool>(dtSource, dataRow, "IsAutoIncrement", false);
                // Auto and Identity both come from IsAutoIncrement, so they are always equal here.
                fieldRecord.Identity = SchemaExchange.GetFieldValue<bool>(dtSource, dataRow, "IsAutoIncrement", false);
                // The true default applies only when the column is missing; a DBNull value gives
                // false.
                fieldRecord.AllowNull = SchemaExchange.GetFieldValue<bool>(dtSource, dataRow, "AllowDBNull", true);
                fieldRecord.ReadOnly = SchemaExchange.GetFieldValue<bool>(dtSource, dataRow, "IsReadOnly", false);
                fieldRecord.Unique = SchemaExchange.GetFieldValue<bool>(dtSource, dataRow, "IsUnique", false);
                fieldRecord.Key = SchemaExchange.GetFieldValue<bool>(dtSource, dataRow, "IsKey", false);
                int? currentSize = fieldRecord.Size;
                int maxSize = 2147483647;
                // A size at or above int.MaxValue (2147483647) is stored as no size, null.
                if ((currentSize.GetValueOrDefault() >= maxSize & currentSize != null))
                {
                    fieldRecord.Size = null;
                }
                FieldRecord precisionTarget = fieldRecord;
                int? numericPrecision;
                // A precision of exactly 255 is stored as null; any other value, including null,
                // is kept.
                if (fieldRecord.NumericPrecision == 255)
                {
                    numericPrecision = null;
                }
                else
                {
                    numericPrecision = fieldRecord.NumericPrecision;
                }
                precisionTarget.NumericPrecision = numericPrecision;
                FieldRecord scaleTarget = fieldRecord;
                int? numericScale;
                // The same rule as precision: a scale of exactly 255 becomes null.
                if (fieldRecord.NumericScale == 255)
                {
                    numericScale = null;
                }
                else
                {
                    numericScale = fieldRecord.NumericScale;
                }
                scaleTarget.NumericScale = numericScale;
                list.Add(fieldRecord);
            }
            return list;
        }

        /// <summary>
        /// Missing column gives tDefault. A value already of type T is returned as it is. DBNull
        /// gives default(T): null for int?, 0 for int, false for bool. Anything else goes through
        /// Convert.ChangeType to T, or to its underlying type when T is nullable, so a long 10 read
        /// as int? gives 10. A conversion failure gives tDefault.
        /// </summary>
        private static T GetFieldValue<T>(DataTable dataTable, DataRow dataRow, string columnName, T tDefault)
        {
            T result;
            if (!dataTable.Columns.Contains(columnName))
            {
                result = tDefault;
            }
            else
            {
                object obj = dataRow[columnName];
                if (obj is T)
                {
                    result = (T)((object)obj);
                }
                else if (object.Equals(obj, DBNull.Value))
                {
                    result = default(T);
                }
                else
                {
                    try
                    {
                        Type type = typeof(T);
                        Type underlyingType = Nullable.GetUnderlyingType(type);
                        if (underlyingType != null)
                        {
                            result = (T)Convert.ChangeType(obj, underlyingType);
                        }
                        else
                        {
                            result = (T)Convert.ChangeType(obj, type);
                        }
                    }
                    catch (Exception)
                    {
                        result = tDefault;
                    }
                }
            }
            return result;
        }
    }
}
