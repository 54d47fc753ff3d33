/*
 * Converts between ADO.NET DataTable column layouts and the library's table definitions in both
 * directions, and copies rows into a table shaped by a definition. ToTableDef reads each
 * DataColumn into a FieldRecord. ToDataTable builds columns, unique constraints and a primary key
 * from an ITable's fields. MergeToNewTable calls ToDataTable first, then moves each row's values
 * across by matching column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Shared;
using WelmeLio.Core.Data.Schema.Structure;

namespace WelmeLio.Core.Data.Schema.Extensions
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// Each column becomes a FieldRecord with its name and CLR type, keeping null, unique and
        /// read-only flags. Key and auto-increment settings are not read, so a DataTable taken
        /// through ToTableDef and back through ToDataTable has no primary key or identity columns.
        /// </summary>
        public static Table ToTableDef(this DataTable dtSource)
        {
            List<FieldRecord> lstFields = new List<FieldRecord>();

            foreach (DataColumn dtClnSource in dtSource.Columns)
            {
                FieldRecord fldNewItem = new FieldRecord(dtClnSource.ColumnName, dtClnSource.DataType);
                if (dtClnSource.DataType == typeof(string))
                {
                    // DataColumn.MaxLength is -1 when no limit was set, so an unbounded string
                    // column yields a Size of -1.
                    fldNewItem.Size = dtClnSource.MaxLength;
                }
                fldNewItem.AllowNull = dtClnSource.AllowDBNull;
                fldNewItem.Unique = dtClnSource.Unique;
                fldNewItem.ReadOnly = dtClnSource.ReadOnly;

                lstFields.Add(fldNewItem);
            }

            return new Table(dtSource.TableName, lstFields);
        }

        /// <summary>
        /// Builds a new DataTable with columns in field order. Key fields are collected while
        /// looping and turned into one primary key only after every column exists.
        /// </summary>
        public static DataTable ToDataTable(this ITable tblSource)
        {
            DataTable dtReturn = new DataTable();
            List<DataColumn> lstPrimeColumns = new List<DataColumn>();

            dtReturn.Constraints.Clear();
            dtReturn.Rows.Clear();
            dtReturn.Columns.Clear();

            dtReturn.TableName = tblSource.Name;

            foreach (IField fldSource in tblSource.Fields)
            {
                DataColumn dtclmNew = new DataColumn();
                dtclmNew.ColumnName = fldSource.Name;
                dtclmNew.DataType = fldSource.DataType;
                if (fldSource.DataType == typeof(string))
                {
                    // A string field with no Size leaves MaxLength at its default, so the column
                    // has no length limit.
                    if (fldSource.Size.HasValue)
                    {
                        dtclmNew.MaxLength = fldSource.Size.Value;
                    }
                }
                dtclmNew.AllowDBNull = fldSource.AllowNull;
                dtclmNew.ReadOnly = fldSource.ReadOnly;
                if (fldSource.Identity)
                {
                    dtclmNew.AutoIncrement = true;
                    // A missing seed or step falls back to 1, so an identity field with neither
                    // set numbers new rows 1, 2, 3 and so on.
                    dtclmNew.AutoIncrementSeed = fldSource.IdentitySeed.GetValueOrDefault(1);
                    dtclmNew.AutoIncrementStep = fldSource.IdentityStep.GetValueOrDefault(1);
                }
                // Element mapping makes the column serialize as a child element when the table is
                // written as XML.
                dtclmNew.ColumnMapping = MappingType.Element;
                dtReturn.Columns.Add(dtclmNew);

                if (fldSource.Unique)
                {
                    // The false argument keeps this as a plain unique constraint; the primary key
                    // is added separately below.
                    dtReturn.Constraints.Add("UnqCnst_" + fldSource.Name, dtclmNew, false);
                }

                if (fldSource.Key)
                {
                    lstPrimeColumns.Add(dtclmNew);
                }
            }

            // Several key fields make one composite key. For example, key fields OrderId and
            // LineNo give a single "PKCnst_" constraint over both columns. A primary key also
            // makes its columns reject DBNull, whatever AllowNull said.
            if (lstPrimeColumns.Count > 0)
            {
                dtReturn.Constraints.Add("PKCnst_" + tblSource.Name, lstPrimeColumns.ToArray(), true);
            }

            return dtReturn;
        }

        /// <summary>
        /// Returns a new table and leaves dtSource unchanged. Source columns missing from the new
        /// format are dropped. New columns with no source column keep the defaults NewRow gives
        /// them.
        /// </summary>
        public static DataTable MergeToNewTable(this DataTable dtSource, ITable tblNewFormat)
        {
            DataTable dtNewTableDef = ToDataTable(tblNewFormat);
            DataRow drNewRow;
            int[] intMapToCurrentFields = new int[dtSource.Columns.Count];

            // Start by building a translation table, as we add records to 
            //  the new table
            for (int intColumnIndex=0; intColumnIndex< intMapToCurrentFields.Length; intColumnIndex++)
            {
                // Gives -1 when the new format has no column of that name. For example, source
                // columns (Id, Name, Old) against a new format of (Name, Id) map to [1, 0, -1].
                intMapToCurrentFields[intColumnIndex] = dtNewTableDef.Columns.IndexOf(dtSource.Columns[intColumnIndex].ColumnName);
            }

            // then use this to move the old rows
            for(int intRecord =0 ;intRecord<dtSource.Rows.Count; intRecord++)
            {
                // NewRow fills auto-increment and default values before the copied values
                // overwrite the mapped columns.
                drNewRow = dtNewTableDef.NewRow();
                for (int intColumnIndex = 0; intColumnIndex < dtSource.Columns.Count; intColumnIndex++)
                {
                    if (intMapToCurrentFields[intColumnIndex] != -1)
                    {
                        drNewRow[intMapToCurrentFields[intColumnIndex]] = dtSource.Rows[intRecord][intColumnIndex];
                    }
                }
                // Rows.Add enforces the new table's constraints, so a duplicate key or a null in a
                // non-nullable column throws here and stops the merge partway.
                dtNewTableDef.Rows.Add(drNewRow);
            }

            return dtNewTableDef;
        }

    }
}
