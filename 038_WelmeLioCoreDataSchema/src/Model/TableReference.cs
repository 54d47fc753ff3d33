/*
 * Holds the schema, name and storage kind that identify a table or view. Both strings start empty,
 * and Type starts as Table, the enum's first value.
 */
using System;

namespace WelmeLio.Core.Data.Schema.Model
{
    public class TableReference
    {
        // Identify information for a table or view

        public enum StorageType
        {
            Table,
            View
        }

        StorageType _storageType;
        string _strSchema = string.Empty;
        string _strName = string.Empty;

        public TableReference()
        { }

        public string Schema
        {
            get => _strSchema;
            set => _strSchema = value;
        }
        public string Name
        {
            get => _strName;
            set => _strName = value;
        }

        public StorageType Type
        {
            get => _storageType; 
            set => _storageType = value;
        }
    }
}
