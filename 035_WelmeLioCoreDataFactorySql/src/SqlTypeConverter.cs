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
        /// Any SqlDbType not listed, such as Xml or Variant, maps to TypeUnknown instead of
        /// throwing, which lets ParseType fall back to the CLR type.
        /// </summary>
        public override FieldType ConvertType(SqlDbType ftSource)
        {
            switch (ftSource)
            {
                case SqlDbType.Char:
                    return FieldType.TypeChar;
                case SqlDbType.NChar:
                    return FieldType.TypeNChar;
                case SqlDbType.VarChar:
                    return FieldType.TypeVarChar;
                case SqlDbType.NVarChar:
                    return FieldType.TypeNVarChar;
                case SqlDbType.Binary:
                    return FieldType.TypeBinary;
                case SqlDbType.VarBinary:
                    return FieldType.TypeVarBinary;
                case SqlDbType.Float:
                    return FieldType.TypeDouble;
                case SqlDbType.Decimal:
                    return FieldType.TypeDecimal;
                case SqlDbType.Timestamp:
                    return FieldType.TypeTimestamp;
                case SqlDbType.Bit:
                    return FieldType.TypeBoolean;
                case SqlDbType.TinyInt:
                    return FieldType.TypeTinyInteger;
                case SqlDbType.SmallInt:
                    return FieldType.TypeShortInteger;
                case SqlDbType.Int:
                    return FieldType.TypeInteger;
                case SqlDbType.BigInt:
                    return FieldType.TypeLongInteger;
                case SqlDbType.Date:
                    return FieldType.TypeDate;
                case SqlDbType.Time:
                    return FieldType.TypeTime;
                case SqlDbType.SmallDateTime:
                    return FieldType.TypeShortDateTime;
                case SqlDbType.DateTime:
                    return FieldType.TypeDateTime;
                case SqlDbType.DateTime2:
                    return FieldType.TypeLongDateTime;
                case SqlDbType.DateTimeOffset:
                    return FieldType.TypeDateTimezone;
                case SqlDbType.Image:
                    return FieldType.TypeImage;
                case SqlDbType.Money:
                    return FieldType.TypeMoney;
                case SqlDbType.NText:
                    return FieldType.TypeNText;
                case SqlDbType.Real:
                    return FieldType.TypeFloat;
                case SqlDbType.SmallMoney:
                    return FieldType.TypeShortMoney;
                case SqlDbType.Text:
                    return FieldType.TypeText;
                case SqlDbType.UniqueIdentifier:
                    return FieldType.TypeGuid;
                default:
                    return FieldType.TypeUnknown;
            }
        }

        /// <summary>
        /// Several field types collapse onto one SqlDbType, so this mapping does not round-trip:
        /// TypeByte comes back as TypeTinyInteger, TypeShort as TypeShortInteger, and
        /// TypeTimestampLong and TypeInteger both as TypeInteger.
        /// </summary>
        public override SqlDbType ConvertType(FieldType ftSource)
        {
            switch (ftSource)
            {
                case FieldType.TypeTinyInteger:
                case FieldType.TypeByte:
                    return SqlDbType.TinyInt;
                case FieldType.TypeShortInteger:
                case FieldType.TypeShort:
                    return SqlDbType.SmallInt;
                case FieldType.TypeTimestampLong:
                case FieldType.TypeInteger:
                    return SqlDbType.Int;
                case FieldType.TypeLongInteger:
                case FieldType.TypeLong:
                    return SqlDbType.BigInt;
                case FieldType.TypeChar:
                    return SqlDbType.Char;
                case FieldType.TypeNChar:
                    return SqlDbType.NChar;
                case FieldType.TypeVarChar:
                    return SqlDbType.VarChar;
                case FieldType.TypeNVarChar:
                    return SqlDbType.NVarChar;
                case FieldType.TypeBinary:
                    return SqlDbType.Binary;
                case FieldType.TypeVarBinary:
                    return SqlDbType.VarBinary;
                // The two floating-point names swap: TypeDouble maps to SQL float, which is 8
                // bytes, and TypeFloat maps to SQL real, which is 4 bytes.
                case FieldType.TypeDouble:
                    return SqlDbType.Float;
                case FieldType.TypeDecimal:
                    return SqlDbType.Decimal;
                // SQL timestamp is the row-version binary, not a date and time value.
                case FieldType.TypeTimestamp:
                    return SqlDbType.Timestamp;
                case FieldType.TypeBoolean:
                    return SqlDbType.Bit;
                case FieldType.TypeDate:
                    return SqlDbType.Date;
                case FieldType.TypeTime:
                    return SqlDbType.Time;
                case FieldType.TypeShortDateTime:
                    return SqlDbType.SmallDateTime;
                case FieldType.TypeDateTime:
                    return SqlDbType.DateTime;
                case FieldType.TypeLongDateTime:
                    return SqlDbType.DateTime2;
                case FieldType.TypeDateTimezone:
                    return SqlDbType.DateTimeOffset;
                case FieldType.TypeImage:
                    return SqlDbType.Image;
                case FieldType.TypeMoney:
                    return SqlDbType.Money;
                case FieldType.TypeNText:
                    return SqlDbType.NText;
                case FieldType.TypeFloat:
                    return SqlDbType.Real;
                case FieldType.TypeShortMoney:
                    return SqlDbType.SmallMoney;
                case FieldType.TypeText:
                    return SqlDbType.Text;
                case FieldType.TypeGuid:
                    return SqlDbType.UniqueIdentifier;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("No mapping for field type '{0}'.", ftSource.ToString()));
            }
        }

        /// <summary>
        /// The provider type code is trusted only when it is a defined SqlDbType value; otherwise,
        /// or when that value is unmapped, the CLR data type decides.
        /// </summary>
        public override FieldType ParseType(Type dataType, int providerType, string dataTypeName)
        {
            FieldType ftType = FieldType.TypeUnknown;
            if (Enum.IsDefined(typeof(SqlDbType), providerType))
            {
                ftType = ConvertType((SqlDbType)providerType);
            }

            if (ftType == FieldType.TypeUnknown)
            {
                ftType = dataType.TypeToFieldType();
            }

            return ftType;
        }
    }
}
