namespace WelmeLio.Core.Data.FactorySqLite
{
    using System;
    using System.Data;
    using System.Data.SQLite;
    using global::WelmeLio.Core.Data.Dialect.Common;
    using global::WelmeLio.Core.Data.Exceptions;
    using global::WelmeLio.Core.Data.Schema.Extensions;
    using global::WelmeLio.Core.Data.Schema.Shared;

    /// <summary>
    /// Handles database types and .NET Framwork types.
    /// </summary>
    public class SQLiteTypeConverter : TypeConverter<DbType>
    {
        /// <summary>
        /// Returns the SQLite type name for the corresponding field type.
        /// </summary>
        /// <param name="ftType">The field type to get the type name for.</param>
        /// <returns>SQLite type name for the corresponding field type.</returns>
        public override string GetTypeName(FieldType ftType)
        {
            // All text-like types, including Object and Xml, are stored with Text affinity; every
            // other type uses the base naming.
            switch (ftType)
            {
                case FieldType.AnsiString:
                case FieldType.AnsiStringFixedLength:
                case FieldType.String:
                case FieldType.StringFixedLength:
                case FieldType.Object:
                case FieldType.Xml:
                    return "Text";
                default:
                    return base.GetTypeName(ftType);
            }

        }

        /// <summary>
        /// Converts a SQLite database type to the corresponding field type.
        /// </summary>
        /// <param name="ftSource">A database type.</param>
        /// <returns>A <see cref="Core.Data.Schema.Shared.FieldType" /> corresponding to the SQLite type.</returns>
        public override FieldType ConvertType(DbType ftSource)
        {
            // Unlisted DbType values fall through to Unknown instead of throwing, which ParseType
            // relies on to try the CLR type next.
            switch (ftSource)
            {
                case DbType.AnsiString:
                    return FieldType.AnsiString;
                case DbType.AnsiStringFixedLength:
                    return FieldType.AnsiStringFixedLength;
                case DbType.String:
                    return FieldType.String;
                case DbType.StringFixedLength:
                    return FieldType.StringFixedLength;
                case DbType.Binary:
                    return FieldType.Blob;
                case DbType.Boolean:
                    return FieldType.Boolean;
                case DbType.Guid:
                    return FieldType.Guid;
                case DbType.Date:
                    return FieldType.Date;
                case DbType.Time:
                    return FieldType.Time;
                case DbType.DateTime:
                    return FieldType.DateTime;
                case DbType.DateTime2:
                    return FieldType.Timestamp;
                case DbType.DateTimeOffset:
                    return FieldType.DateTimeOffset;
                case DbType.Currency:
                    return FieldType.Currency;
                case DbType.Decimal:
                    return FieldType.Decimal;
                case DbType.Single:
                    return FieldType.Single;
                case DbType.Double:
                    return FieldType.Double;
                // VarNumeric has no separate field type, so it collapses onto Decimal; converting
                // back yields DbType.Decimal, not VarNumeric.
                case DbType.VarNumeric:
                    return FieldType.Decimal;
                case DbType.SByte:
                    return FieldType.SByte;
                case DbType.Int16:
                    return FieldType.Int16;
                case DbType.Int32:
                    return FieldType.Int32;
                case DbType.Int64:
                    return FieldType.Int64;
                case DbType.Byte:
                    return FieldType.Byte;
                case DbType.UInt16:
                    return FieldType.UInt16;
                case DbType.UInt32:
                    return FieldType.UInt32;
                case DbType.UInt64:
                    return FieldType.UInt64;
                case DbType.Object:
                    return FieldType.Object;
            }
            return FieldType.Unknown;
        }


        /// <summary>
        /// Converts a field type to the corresponding SQLite database type.
        /// </summary>
        /// <param name="ftSource">The field type to convert to a database type.</param>
        /// <returns>A <see cref="DbType"/> corresponding to the field type.</returns>
        public override DbType ConvertType(FieldType ftSource)
        {
            // This direction is not a full inverse of the DbType mapping: several field types
            // share one DbType, e.g. Binary, Blob and Image all become Binary.
            switch (ftSource)
            {
                case FieldType.AnsiStringFixedLength:
                    return DbType.AnsiStringFixedLength;
                case FieldType.StringFixedLength:
                    return DbType.StringFixedLength;
                case FieldType.AnsiString:
                    return DbType.AnsiString;
                case FieldType.String:
                    return DbType.String;
                // Object and Xml are sent as strings, matching the Text type name given above.
                case FieldType.Object:
                case FieldType.Xml:
                    return DbType.String;

                case FieldType.Binary:
                case FieldType.Blob:
                case FieldType.Image:
                    return DbType.Binary;
                case FieldType.Boolean:
                    return DbType.Boolean;
                case FieldType.Guid:
                    return DbType.Guid;
                case FieldType.Date:
                    return DbType.Date;
                case FieldType.Time:
                    return DbType.Time;
                case FieldType.DateTimeLocal:
                    return DbType.DateTime;
                case FieldType.DateTime:
                    return DbType.DateTime;
                case FieldType.Timestamp:
                    return DbType.DateTime2;
                case FieldType.SmallDateTime:
                    return DbType.DateTime2;
                case FieldType.DateTimeOffset:
                    return DbType.DateTimeOffset;
                case FieldType.Currency:
                    return DbType.Currency;
                case FieldType.SmallMoney:
                    return DbType.Currency;
                case FieldType.Decimal:
                    return DbType.Decimal;
                case FieldType.Single:
                    return DbType.Single;
                case FieldType.Double:
                    return DbType.Double;
                case FieldType.SByte:
                    return DbType.SByte;
                case FieldType.Int16:
                    return DbType.Int16;
                case FieldType.Int32:
                    return DbType.Int32;
                case FieldType.Int64:
                    return DbType.Int64;
                case FieldType.Byte:
                    return DbType.Byte;
                case FieldType.UInt16:
                    return DbType.UInt16;
                case FieldType.UInt32:
                    return DbType.UInt32;
                case FieldType.UInt64:
                    return DbType.UInt64;

                // Unknown and any unmapped field type throw here, so CreateParameter fails for
                // them.
                default:
                    throw new ArgumentOutOfRangeException("No mapping for field type '" + ftSource + "'.");
            }
        }

        /// <summary>
        /// providerType is tried as a DbType first; if it is not a defined DbType value or maps to
        /// Unknown, the CLR data type decides.
        /// </summary>
        public override FieldType ParseType(Type dataType, int providerType, string dataTypeName)
        {
            var ftResult = FieldType.Unknown;
            // Guards the cast: an arbitrary int cast to DbType would otherwise reach the switch
            // and yield Unknown anyway, but IsDefined keeps the intent explicit.
            if (Enum.IsDefined(typeof(DbType), providerType))
            {
                ftResult = ConvertType((DbType)providerType);
            }
            if (ftResult == FieldType.Unknown)
            {
                ftResult = dataType.TypeToFieldType();
            }
            return ftResult;
        }
    }
}
