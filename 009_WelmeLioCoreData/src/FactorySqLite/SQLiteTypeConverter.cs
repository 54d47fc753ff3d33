/*
 * Translates between the library's FieldType values, ADO.NET DbType values and SQLite column type
 * names. ConvertType(FieldType) picks the DbType for parameters, as
 * SQLiteDataObjectFactory.CreateParameter does, while ConvertType(DbType) and ParseType map
 * provider metadata back to a FieldType. The two directions are not inverses: several field types
 * share one DbType, so a round trip can land on a different field type. They also differ on
 * unmapped input, one returning Unknown and the other throwing.
 */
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
            // All six character and text field types share the single name Text; every other type
            // takes whatever name the base TypeConverter gives.
            switch (ftType)
            {
                case FieldType.VarChar:
                case FieldType.Char:
                case FieldType.NVarChar:
                case FieldType.NChar:
                case FieldType.Text:
                case FieldType.NText:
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
            // Where several field types share a DbType, one is picked: DbType.String gives
            // NVarChar, so a Text or NText column comes back as NVarChar, and DbType.Binary gives
            // VarBinary, not Binary or Image.
            switch (ftSource)
            {
                case DbType.AnsiString:
                    return FieldType.VarChar;
                case DbType.AnsiStringFixedLength:
                    return FieldType.Char;
                case DbType.String:
                    return FieldType.NVarChar;
                case DbType.StringFixedLength:
                    return FieldType.NChar;
                case DbType.Binary:
                    return FieldType.VarBinary;
                case DbType.Boolean:
                    return FieldType.Bit;
                case DbType.Guid:
                    return FieldType.UniqueIdentifier;
                case DbType.Date:
                    return FieldType.Date;
                case DbType.Time:
                    return FieldType.Time;
                case DbType.DateTime:
                    return FieldType.DateTime;
                case DbType.DateTime2:
                    return FieldType.BigDateTime;
                case DbType.DateTimeOffset:
                    return FieldType.DateTimeOffset;
                case DbType.Currency:
                    return FieldType.Money;
                case DbType.Decimal:
                    return FieldType.Decimal;
                case DbType.Single:
                    return FieldType.Real;
                case DbType.Double:
                    return FieldType.Float;
                // VarNumeric has no field type of its own and is folded into Decimal, the same as
                // DbType.Decimal.
                case DbType.VarNumeric:
                    return FieldType.Decimal;
                // Signed SByte pairs with TinyInt and unsigned Byte with UnsignedTinyInt, matching
                // the reverse mapping below, so byte values keep their sign range in both
                // directions.
                case DbType.SByte:
                    return FieldType.TinyInt;
                case DbType.Int16:
                    return FieldType.SmallInt;
                case DbType.Int32:
                    return FieldType.Integer;
                case DbType.Int64:
                    return FieldType.BigInt;
                case DbType.Byte:
                    return FieldType.UnsignedTinyInt;
                case DbType.UInt16:
                    return FieldType.UnsignedSmallInt;
                case DbType.UInt32:
                    return FieldType.UnsignedInteger;
                case DbType.UInt64:
                    return FieldType.UnsignedBigInt;
                // An untyped Object is treated as Text, which maps back to DbType.String rather
                // than Object.
                case DbType.Object:
                    return FieldType.Text;
            }
            // DbType values with no case above, such as Xml, give Unknown instead of throwing;
            // ParseType relies on this to fall back to the CLR type.
            return FieldType.Unknown;
        }


        /// <summary>
        /// Converts a field type to the corresponding SQLite database type.
        /// </summary>
        /// <param name="ftSource">The field type to convert to a database type.</param>
        /// <returns>A <see cref="DbType"/> corresponding to the field type.</returns>
        public override DbType ConvertType(FieldType ftSource)
        {
            // Unlike the reverse method, unmapped input throws, so any FieldType reaching
            // CreateParameter must appear in one of these cases.
            switch (ftSource)
            {
                case FieldType.Char:
                    return DbType.AnsiStringFixedLength;
                case FieldType.NChar:
                    return DbType.StringFixedLength;
                case FieldType.VarChar:
                    return DbType.AnsiString;
                case FieldType.NVarChar:
                    return DbType.String;
                case FieldType.Text:
                case FieldType.NText:
                    return DbType.String;

                case FieldType.Binary:
                case FieldType.VarBinary:
                case FieldType.Image:
                    return DbType.Binary;
                case FieldType.Bit:
                    return DbType.Boolean;
                case FieldType.UniqueIdentifier:
                    return DbType.Guid;
                case FieldType.Date:
                    return DbType.Date;
                case FieldType.Time:
                    return DbType.Time;
                // TimeStamp shares DbType.DateTime with DateTime, so a value converted back comes
                // out as FieldType.DateTime.
                case FieldType.TimeStamp:
                    return DbType.DateTime;
                case FieldType.DateTime:
                    return DbType.DateTime;
                case FieldType.BigDateTime:
                    return DbType.DateTime2;
                // SmallDateTime uses DateTime2 like BigDateTime and reads back as BigDateTime;
                // SmallMoney likewise reads back as Money.
                case FieldType.SmallDateTime:
                    return DbType.DateTime2;
                case FieldType.DateTimeOffset:
                    return DbType.DateTimeOffset;
                case FieldType.Money:
                    return DbType.Currency;
                case FieldType.SmallMoney:
                    return DbType.Currency;
                case FieldType.Decimal:
                    return DbType.Decimal;
                case FieldType.Real:
                    return DbType.Single;
                case FieldType.Float:
                    return DbType.Double;
                case FieldType.TinyInt:
                    return DbType.SByte;
                case FieldType.SmallInt:
                    return DbType.Int16;
                case FieldType.Integer:
                    return DbType.Int32;
                case FieldType.BigInt:
                    return DbType.Int64;
                case FieldType.UnsignedTinyInt:
                    return DbType.Byte;
                case FieldType.UnsignedSmallInt:
                    return DbType.UInt16;
                case FieldType.UnsignedInteger:
                    return DbType.UInt32;
                case FieldType.UnsignedBigInt:
                    return DbType.UInt64;

                default:
                    // Reached by FieldType.Unknown and by any other unlisted member.
                    throw new ArgumentOutOfRangeException("No mapping for field type '" + ftSource + "'.");
            }
        }

        /// <summary>
        /// Resolves a column's field type from reader metadata: the provider type code is tried
        /// first, and the CLR type only when that code yields nothing.
        /// </summary>
        public override FieldType ParseType(Type dataType, int providerType, string dataTypeName)
        {
            var ftResult = FieldType.Unknown;
            // IsDefined guards the cast, since an arbitrary provider code need not be a DbType
            // member; the value of DbType.Int32 passes and gives Integer, while an undefined code
            // goes straight to the fallback.
            if (Enum.IsDefined(typeof(DbType), providerType))
            {
                ftResult = ConvertType((DbType)providerType);
            }
            // Covers both undefined codes and defined DbType values that ConvertType leaves
            // unmapped.
            if (ftResult == FieldType.Unknown)
            {
                ftResult = dataType.TypeToFieldType();
            }
            return ftResult;
        }
    }
}
