/*
 * Maps column types between SQL Server's SqlDbType and the library's FieldType in both directions,
 * and ParseType resolves a FieldType from schema metadata. The two directions are not exact
 * inverses. Unlisted SqlDbType values read back as FieldType.Unknown, while an unmapped FieldType
 * throws when going the other way, and unsigned field types fold into signed SQL types. ParseType
 * tries the SqlDbType mapping first and falls back to the CLR type only when that yields Unknown.
 */
using System;
using System.Data;
using WelmeLio.Core.Data.Dialect.Common;
using WelmeLio.Core.Data.Schema.Extensions;
using WelmeLio.Core.Data.Schema.Shared;

#pragma warning disable IDE0130

namespace WelmeLio.Core.Data.FactorySql
{
    public class SqlTypeConverter : TypeConverter<SqlDbType>
    {
        /// <summary>
        /// The pairs mostly share a name; the ones to watch are Int to Integer, Timestamp to
        /// TimeStamp and DateTime2 to BigDateTime.
        /// </summary>
        public override FieldType ConvertType(SqlDbType ftSource)
        {
            switch (ftSource)
            {
                case SqlDbType.Char:
                    return FieldType.Char;
                case SqlDbType.NChar:
                    return FieldType.NChar;
                case SqlDbType.VarChar:
                    return FieldType.VarChar;
                case SqlDbType.NVarChar:
                    return FieldType.NVarChar;
                case SqlDbType.Binary:
                    return FieldType.Binary;
                case SqlDbType.VarBinary:
                    return FieldType.VarBinary;
                case SqlDbType.Float:
                    return FieldType.Float;
                case SqlDbType.Decimal:
                    return FieldType.Decimal;
                case SqlDbType.Timestamp:
                    return FieldType.TimeStamp;
                case SqlDbType.Bit:
                    return FieldType.Bit;
                case SqlDbType.TinyInt:
                    return FieldType.TinyInt;
                case SqlDbType.SmallInt:
                    return FieldType.SmallInt;
                case SqlDbType.Int:
                    return FieldType.Integer;
                case SqlDbType.BigInt:
                    return FieldType.BigInt;
                case SqlDbType.Date:
                    return FieldType.Date;
                case SqlDbType.Time:
                    return FieldType.Time;
                case SqlDbType.SmallDateTime:
                    return FieldType.SmallDateTime;
                case SqlDbType.DateTime:
                    return FieldType.DateTime;
                case SqlDbType.DateTime2:
                    return FieldType.BigDateTime;
                case SqlDbType.DateTimeOffset:
                    return FieldType.DateTimeOffset;
                case SqlDbType.Image:
                    return FieldType.Image;
                case SqlDbType.Money:
                    return FieldType.Money;
                case SqlDbType.NText:
                    return FieldType.NText;
                case SqlDbType.Real:
                    return FieldType.Real;
                case SqlDbType.SmallMoney:
                    return FieldType.SmallMoney;
                case SqlDbType.Text:
                    return FieldType.Text;
                case SqlDbType.UniqueIdentifier:
                    return FieldType.UniqueIdentifier;
                // Any SqlDbType not listed above, such as Xml, Variant, Udt or Structured, yields
                // Unknown instead of throwing, which lets ParseType try its fallback.
                default:
                    return FieldType.Unknown;
            }
        }

        /// <summary>
        /// This is the reverse mapping, and FieldType values with no case here throw.
        /// </summary>
        public override SqlDbType ConvertType(FieldType ftSource)
        {
            switch (ftSource)
            {
                // Each unsigned type shares the SQL type of its signed counterpart of the same
                // width. So UnsignedInteger converted to SqlDbType.Int and back comes out as
                // Integer.
                case FieldType.TinyInt:
                case FieldType.UnsignedTinyInt:
                    return SqlDbType.TinyInt;
                case FieldType.SmallInt:
                case FieldType.UnsignedSmallInt:
                    return SqlDbType.SmallInt;
                case FieldType.UnsignedInteger:
                case FieldType.Integer:
                    return SqlDbType.Int;
                case FieldType.BigInt:
                case FieldType.UnsignedBigInt:
                    return SqlDbType.BigInt;
                case FieldType.Char:
                    return SqlDbType.Char;
                case FieldType.NChar:
                    return SqlDbType.NChar;
                case FieldType.VarChar:
                    return SqlDbType.VarChar;
                case FieldType.NVarChar:
                    return SqlDbType.NVarChar;
                case FieldType.Binary:
                    return SqlDbType.Binary;
                case FieldType.VarBinary:
                    return SqlDbType.VarBinary;
                case FieldType.Float:
                    return SqlDbType.Float;
                case FieldType.Decimal:
                    return SqlDbType.Decimal;
                case FieldType.TimeStamp:
                    return SqlDbType.Timestamp;
                case FieldType.Bit:
                    return SqlDbType.Bit;
                case FieldType.Date:
                    return SqlDbType.Date;
                case FieldType.Time:
                    return SqlDbType.Time;
                case FieldType.SmallDateTime:
                    return SqlDbType.SmallDateTime;
                case FieldType.DateTime:
                    return SqlDbType.DateTime;
                // BigDateTime corresponds to DateTime2, matching the pair in the other ConvertType
                // so the two directions agree.
                case FieldType.BigDateTime:
                    return SqlDbType.DateTime2;
                case FieldType.DateTimeOffset:
                    return SqlDbType.DateTimeOffset;
                case FieldType.Image:
                    return SqlDbType.Image;
                case FieldType.Money:
                    return SqlDbType.Money;
                case FieldType.NText:
                    return SqlDbType.NText;
                case FieldType.Real:
                    return SqlDbType.Real;
                case FieldType.SmallMoney:
                    return SqlDbType.SmallMoney;
                case FieldType.Text:
                    return SqlDbType.Text;
                case FieldType.UniqueIdentifier:
                    return SqlDbType.UniqueIdentifier;
                // This is also reached for Unknown, so passing FieldType.Unknown, for instance one
                // returned by the other ConvertType, throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(string.Format("No mapping for field type '{0}'.", ftSource.ToString()));
            }
        }

        /// <summary>
        /// providerType is read as a SqlDbType value, and dataType is the CLR type used as the
        /// fallback.
        /// </summary>
        public override FieldType ParseType(Type dataType, int providerType, string dataTypeName)
        {
            FieldType ftType = FieldType.Unknown;
            // Enum.IsDefined guards the cast, so a code outside SqlDbType skips straight to the
            // CLR-type fallback instead of reaching ConvertType as an undefined enum value.
            if (Enum.IsDefined(typeof(SqlDbType), providerType))
            {
                ftType = ConvertType((SqlDbType)providerType);
            }

            // This is reached both for undefined codes and for defined ones that ConvertType
            // reports as Unknown. For example, a providerType equal to SqlDbType.Xml falls through
            // to the mapping of dataType.
            if (ftType == FieldType.Unknown)
            {
                ftType = dataType.TypeToFieldType();
            }

            return ftType;
        }
    }
}
