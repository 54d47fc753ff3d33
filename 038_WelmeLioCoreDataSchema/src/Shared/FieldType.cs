/*
 * Schema column types, running from character and numeric through binary, date-time, bit and GUID,
 * and ending with Unknown. FieldExtensions maps each one to an orientation and a CLR type, and
 * Unknown is the fallback when nothing matches.
 */
namespace WelmeLio.Core.Data.Schema.Shared
{
    public enum FieldType
    {
        Char,
        NChar,
        VarChar,
        NVarChar,
        Float,
        Real,
        Decimal,
        Money,
        SmallMoney,
        TinyInt,
        SmallInt,
        Integer,
        BigInt,
        UnsignedTinyInt,
        UnsignedSmallInt,
        UnsignedInteger,
        UnsignedBigInt,
        Text,
        NText,
        Binary,
        VarBinary,
        Image,
        Date,
        Time,
        TimeStamp,
        SmallDateTime,
        DateTime,
        BigDateTime,
        DateTimeOffset,
        Bit,
        UniqueIdentifier,
        Unknown
    };
}
