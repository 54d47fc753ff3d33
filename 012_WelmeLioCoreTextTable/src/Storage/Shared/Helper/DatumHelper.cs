/*
 * Converts between column storage types and .NET types, and fills in or corrects a column's size
 * and scale for its storage type. The two type mappings are separate and lossy: Binary and
 * TimeStamp both give byte[], and Date and DateTime both give DateTime, so converting back yields
 * Binary and DateTime. DefaultSizeScale writes starting values and CheckSizeScale clamps existing
 * ones; both change the column in place rather than returning anything. The defaults already pass
 * CheckSizeScale unchanged. Storage types with no case are treated as text, or left as they are.
 */
using System;
using WelmeLio.Core.TextTable.Storage.Shared.Constants;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.Shared.Helper;

/// <summary>
/// Helper functions for IDatum objects
/// </summary>
public static class DatumHelper
{
    /// <summary>
    /// Convert column data type to system type
    /// </summary>
    /// <param name="column">source column</param>
    /// <returns>system type</returns>
    public static Type ColumnTypeToSystemType(this IDatum column)
    {
        // Any storage type without a case here falls through to string, the same result as Text.
        switch (column.DataType)
        {
            case StorageType.Text:
                return typeof(string);
            case StorageType.Binary:
            case StorageType.TimeStamp:
                return typeof(byte[]);
            case StorageType.Time:
                return typeof(TimeSpan);
            case StorageType.Date:
            case StorageType.DateTime:
                return typeof(DateTime);
            case StorageType.DateTimeOffset:
                return typeof(DateTimeOffset);
            case StorageType.Integer:
                return typeof(long);
            case StorageType.Float:
                return typeof(double);
            case StorageType.Decimal:
                return typeof(decimal);
            case StorageType.Boolean:
                return typeof(bool);
            case StorageType.UniqueIdentifier:
                return typeof(Guid);
        }

        // if we've got here, unsupported
        return typeof(string);
    }

    /// <summary>
    /// Determine likely column type from .NET type
    /// </summary>
    /// <param name="typeSystem">source type</param>
    /// <returns>column type</returns>
    public static StorageType SystemTypeToColumnType(Type typeSystem)
    {
        // Guid, TimeSpan, DateTimeOffset and byte[] all report TypeCode.Object, so they reach the
        // default branch and are matched by identity there. A null type reports TypeCode.Empty and
        // ends as Text. An enum reports its underlying type's code, so an int-based enum becomes
        // Integer. A nullable such as int? reports Object and also ends as Text.
        switch (Type.GetTypeCode(typeSystem))
        {
            case TypeCode.Char:
            case TypeCode.String:
                return StorageType.Text;

            case TypeCode.DateTime:
                return StorageType.DateTime;

            // Every integral width, signed or unsigned, becomes Integer, whose system type is
            // long.
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
                return StorageType.Integer;

            case TypeCode.Single:
            case TypeCode.Double:
                return StorageType.Float;

            case TypeCode.Decimal:
                return StorageType.Decimal;

            case TypeCode.Boolean:
                return StorageType.Boolean;

            default:
                if (typeSystem == typeof(Guid))
                {
                    return StorageType.UniqueIdentifier;
                }

                if (typeSystem == typeof(TimeSpan))
                {
                    return StorageType.Time;
                }

                if (typeSystem == typeof(DateTimeOffset))
                {
                    return StorageType.DateTimeOffset;
                }

                if (typeSystem == typeof(byte[]))
                {
                    return StorageType.Binary;
                }

                break;
        }

        // nothing else we can do! Just treat it as a string
        return StorageType.Text;
    }

    /// <summary>
    /// Default size and scale settings for column type
    /// </summary>
    /// <param name="column">column definition</param>
    public static void DefaultSizeScale(this IDatum column)
    {
        // Storage types with no case, TimeStamp under CheckSizeScale among them, keep whatever
        // values this sets. For example, TimeStamp keeps size 8 and scale 0.
        switch (column.DataType)
        {
            case StorageType.Text:
                column.DataSize = null;
                column.DataScale = 1;
                break;
            case StorageType.TimeStamp:
                column.DataSize = 8;
                column.DataScale = 0;
                break;
            case StorageType.Binary:
                // Binary defaults to 8 * 1024 = 8192.
                column.DataSize = 8 * 1024;
                column.DataScale = 1;
                break;
            case StorageType.Date:
            case StorageType.Time:
            case StorageType.DateTimeOffset:
            case StorageType.Boolean:
            case StorageType.UniqueIdentifier:
                column.DataSize = null;
                column.DataScale = null;
                break;
            case StorageType.DateTime:
                column.DataSize = 1;
                column.DataScale = null;
                break;
            case StorageType.Integer:
                column.DataSize = 32;
                column.DataScale = null;
                break;
            case StorageType.Float:
                column.DataSize = 24;
                column.DataScale = null;
                break;
            case StorageType.Decimal:
                column.DataSize = 32;
                column.DataScale = 10;
                break;
        }
    }

    /// <summary>
    /// Check column size and scale settings are valid for column type
    /// </summary>
    /// <param name="column">column to check</param>
    public static void CheckSizeScale(this IDatum column)
    {
        // Invalid values are replaced, never rejected. TimeStamp has no case, so its size and
        // scale pass through unchanged.
        switch (column.DataType)
        {
            case StorageType.Text:
            case StorageType.Binary:
                if (column.DataSize != null)
                {
                    // A size of 0 or -5 becomes 1. A null size stays null.
                    column.DataSize = Math.Max(column.DataSize.Value, 1); // character count
                }

                // Only scales of 0 or 1 are kept. Null, 5 or -1 each become 1.
                if (column.DataScale is null or not (0 or 1))
                {
                    column.DataScale = 1;
                }

                break;

            case StorageType.DateTime:
                // Any size outside 0, 1 and 2 resets to 1, so 3 becomes 1, not 2.
                if (column.DataSize is null or not (0 or 1 or 2))
                {
                    column.DataSize = 1;
                }

                // no scale wanted
                column.DataScale = null;
                break;

            case StorageType.Integer:
                // Sizes are not rounded to the nearest width. A size of 12 or 128 resets to 32.
                if (column.DataSize is null or not (8 or 16 or 32 or 64))
                {
                    column.DataSize = 32;
                }

                // no scale wanted
                column.DataScale = null;
                break;

            case StorageType.Float:
                // With these two lines, null or 0 becomes 1 and 80 becomes 53.
                column.DataSize = Math.Max(column.DataSize ?? 1, 1);    // some significance at least
                column.DataSize = Math.Min(column.DataSize ?? 1, 53);   // not more than max double precision

                // no scale wanted
                column.DataScale = null;
                break;

            case StorageType.Decimal:
                // Size is clamped to the range 1 to 38 before scale, because scale is limited by
                // the final size.
                column.DataSize = Math.Max(column.DataSize ?? 1, 1);    // at least some significance
                column.DataSize = Math.Min(column.DataSize ?? 1, 38);   // no more than max decimal precision

                // Example: size 50 and scale 45 become size 38 and scale 38. Size 10 with a null
                // scale gets scale 1.
                column.DataScale = Math.Max(column.DataScale ?? 1, 1);  // at least some decimal
                // DataSize has a value at this point because the lines above always assign one.
                column.DataScale = Math.Min(column.DataScale ?? 1, column.DataSize.Value); //no more than max significance
                break;

            case StorageType.Date:
            case StorageType.Time:
            case StorageType.DateTimeOffset:
            case StorageType.Boolean:
            case StorageType.UniqueIdentifier:
                // no size or scale definable
                column.DataSize = null;
                column.DataScale = null;
                break;
        }
    }
}
