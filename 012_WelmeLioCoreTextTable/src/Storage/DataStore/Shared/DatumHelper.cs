/*
 * Translates between the StorageType enum and .NET types, and keeps a column's size and scale
 * consistent with its type. ColumnTypeToSystemType and SystemTypeToColumnType map in opposite
 * directions, but the mapping is not a round trip: Date and DateTime both become DateTime, and
 * Binary and TimeStamp both become byte[]. DefaultSizeScale overwrites size and scale with
 * per-type defaults. CheckSizeScale keeps values that are already usable and clamps or replaces
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using WelmeLio.Core.TextTable.Storage.DataStore.Constants;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;

namespace WelmeLio.Core.TextTable.Storage.DataStore.Shared
{
    public static class DatumHelper
    {
        #region Methods
        /// <summary>
        /// A DataType outside the enum falls to the default case and maps to string, the same as
        /// Text.
        /// </summary>
        public static Type ColumnTypeToSystemType(this IDatum column)
        {
            switch (column.DataType)
            {
                case StorageType.Text:              return typeof(string);
                case StorageType.Binary:            
                case StorageType.TimeStamp:         return typeof(byte[]);
                case StorageType.Time:              return typeof(TimeSpan);
                case StorageType.Date:
                case StorageType.DateTime:          return typeof(DateTime);
                case StorageType.DateTimeOffset:    return typeof(DateTimeOffset);
                case StorageType.Integer:           return typeof(Int64);
                case StorageType.Float:             return typeof(double);
                case StorageType.Decimal:           return typeof(Decimal);
                case StorageType.Boolean:           return typeof(bool);
                case StorageType.UniqueIdentifier:  return typeof(Guid);
                default:                            return typeof(string);
            }
        }

        /// <summary>
        /// Tests the TypeCode first, so Char becomes Text, every built-in integer width (signed or
        /// unsigned) becomes Integer, and Single and Double become Float. Types with no matching
        /// TypeCode are then checked one by one. Anything still unmatched, including a null type or
        /// a Nullable type, falls back to Text.
        /// </summary>
        public static StorageType SystemTypeToColumnType(Type typeSystem)
        {
            switch(Type.GetTypeCode(typeSystem))
            {
                case TypeCode.Char:     
                case TypeCode.String:       return StorageType.Text;

                case TypeCode.DateTime:     return StorageType.DateTime;

                case TypeCode.SByte:        
                case TypeCode.Byte:         
                case TypeCode.Int16:        
                case TypeCode.UInt16:       
                case TypeCode.Int32:        
                case TypeCode.UInt32:        
                case TypeCode.Int64:        
                case TypeCode.UInt64:       return StorageType.Integer;

                case TypeCode.Single:
                case TypeCode.Double:       return StorageType.Float;
                case TypeCode.Decimal:      return StorageType.Decimal;
                case TypeCode.Boolean:      return StorageType.Boolean;
            }

            if (typeSystem == typeof(Guid))  return StorageType.UniqueIdentifier;
            if (typeSystem == typeof(TimeSpan))  return StorageType.Time;
            if (typeSystem == typeof(DateTimeOffset))  return StorageType.DateTimeOffset;
            if (typeSystem == typeof(byte[]))  return StorageType.Binary;

            return StorageType.Text;
        }

        /// <summary>
        /// Overwrites both values whatever was set before; for example, Decimal becomes size 32
        /// with scale 10, and Integer becomes size 32 with no scale. A DataType outside the listed
        /// cases leaves the column unchanged.
        /// </summary>
        public static void DefaultSizeScale(this IDatum column)
        {
            switch (column.DataType)
            {
                case StorageType.Text:
                    column.DataSize  = null;
                    column.DataScale = 1;
                    break;
                case StorageType.TimeStamp:
                    column.DataSize  = 8;
                    column.DataScale = 0;
                    break;
                case StorageType.Binary:
                    column.DataSize  = 8*1024;
                    column.DataScale = 1;
                    break;
                case StorageType.Date:
                case StorageType.Time:
                case StorageType.DateTimeOffset:
                case StorageType.Boolean:
                case StorageType.UniqueIdentifier:
                    column.DataSize  = null;
                    column.DataScale = null;
                    break;
                case StorageType.DateTime:
                    column.DataSize  = 1;
                    column.DataScale = null;
                    break;
                case StorageType.Integer:
                    column.DataSize  = 32;
                    column.DataScale = null;
                    break;
                case StorageType.Float:
                    column.DataSize  = 24;
                    column.DataScale = null;
                    break;
                case StorageType.Decimal:
                    column.DataSize  = 32;
                    column.DataScale = 10;
                    break;
            }
        }

        /// <summary>
        /// Keeps values that are already valid for the type and replaces the rest. As a result,
        /// calling it after DefaultSizeScale changes nothing for any listed type.
        /// </summary>
        public static void CheckSizeScale(this IDatum column)
        {
            switch (column.DataType)
            {
                case StorageType.Text:
                case StorageType.Binary:
                    // A null size stays null, and a set size of 0 or less is raised to 1. Any
                    // scale other than 0 or 1, including null, becomes 1.
                    if (column.DataSize.HasValue)
                    {
                        column.DataSize = Math.Max(column.DataSize.Value, 1);
                    }

                    if (!column.DataScale.HasValue || (column.DataScale != 0 && column.DataScale != 1))
                    {
                        column.DataScale = 1;
                    }
                    break;

                case StorageType.DateTime:
                    // A null size fails every comparison here, so it becomes 1 like any value
                    // other than 0, 1 or 2.
                    if (!(column.DataSize == 0 || column.DataSize == 1 || column.DataSize == 2))
                    {
                        column.DataSize = 1;
                    }

                    column.DataScale = null;
                    break;
                
                case StorageType.Integer:
                    // Only the four integer widths are kept; a size of 24 or null becomes 32.
                    if (!(column.DataSize == 8 || column.DataSize == 16 || column.DataSize == 32 || column.DataSize == 64))
                    {
                        column.DataSize = 32;
                    }

                    column.DataScale = null;
                    break;

                case StorageType.Float:
                    // A null size is read as 1, and the result is clamped into 1..53, so 0 becomes
                    // 1 and 60 becomes 53.
                    column.DataSize   = Math.Max(column.DataSize.GetValueOrDefault(1), 1);
                    column.DataSize   = Math.Min(column.DataSize.GetValueOrDefault(1), 53);
                    column.DataScale = null;
                    break;

                case StorageType.Decimal:
                    // Size is clamped into 1..38 first, so the scale can then be clamped into
                    // 1..size. For example, size 10 with scale 15 ends as scale 10, and a null or
                    // zero scale ends as 1.
                    column.DataSize  = Math.Max(column.DataSize.GetValueOrDefault(1), 1);
                    column.DataSize  = Math.Min(column.DataSize.GetValueOrDefault(1), 38);
                    column.DataScale = Math.Max(column.DataScale.GetValueOrDefault(1), 1);
                    column.DataScale = Math.Min(column.DataScale.GetValueOrDefault(1), column.DataSize.Value);
                    break;

                // Fixed Size types.
                case StorageType.Date:
                case StorageType.Time:
                case StorageType.DateTimeOffset:
                case StorageType.Boolean:
                case StorageType.UniqueIdentifier:
                    // Both values are cleared for these types, matching what DefaultSizeScale
                    // sets.
                    column.DataSize  = null;
                    column.DataScale = null;
                    break;

                // Nothing to do.
                case StorageType.TimeStamp:
                    break;

            }
        }
        #endregion
    }
}
