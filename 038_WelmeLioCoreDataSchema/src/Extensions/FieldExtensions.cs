/*
 * Maps between schema FieldType values, broad FieldTypeOrientation categories and CLR types, and
 * fills in missing size or precision on a FieldRecord. HasVariableSize and HasScalePrecision tell
 * callers which schema types carry extra dimensions. GetFieldOrientation and GetTypeOrientation
 * sort schema types and CLR types into the same categories, so the two can be compared.
 * TypeToFieldType and FieldTypeToType translate in each direction, but they are not inverses:
 * Binary, VarBinary, Image and TimeStamp all map to byte[], while byte[] maps back only to Image.
 * The methods keep no state.
 */
using System;

using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Schema.Extensions
{
    public static class FieldExtensions
    {
        /// <summary>
        /// True for Char, NChar, VarChar, NVarChar, Binary and VarBinary; Text, NText, Image and
        /// every other value fall to the default and return false.
        /// </summary>
        public static bool HasVariableSize(this FieldType fldFormat)
        {
            switch (fldFormat)
            {
                case FieldType.Char:
                case FieldType.NChar:
                case FieldType.VarChar:
                case FieldType.NVarChar:
                case FieldType.Binary:
                case FieldType.VarBinary:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for Float, Real and Decimal. Money and SmallMoney return false, even though
        /// GetFieldOrientation groups them as Numeric.
        /// </summary>
        public static bool HasScalePrecision(this FieldType ftConvert)
        {
            switch (ftConvert)
            {
                case FieldType.Float:
                case FieldType.Real:
                case FieldType.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// textSize only affects Text and NText: with true they are LargeText, and with false they
        /// fold into Text. The false form is what the table comparisons use, so NText and NVarChar
        /// count as the same category. TimeStamp is grouped as DateTime here, although
        /// FieldTypeToType maps it to byte[].
        /// </summary>
        public static FieldTypeOrientation GetFieldOrientation(this FieldType ftConvert, bool textSize = true)
        {
            switch (ftConvert)
            {
                case FieldType.Char:
                case FieldType.NChar:
                case FieldType.VarChar:
                case FieldType.NVarChar:
                    return FieldTypeOrientation.Text;
                case FieldType.Float:
                case FieldType.Real:
                case FieldType.Decimal:
                case FieldType.Money:
                case FieldType.SmallMoney:
                    return FieldTypeOrientation.Numeric;
                case FieldType.TinyInt:
                case FieldType.SmallInt:
                case FieldType.Integer:
                case FieldType.BigInt:
                case FieldType.UnsignedTinyInt:
                case FieldType.UnsignedSmallInt:
                case FieldType.UnsignedInteger:
                case FieldType.UnsignedBigInt:
                    return FieldTypeOrientation.Integer;
                case FieldType.Date:
                case FieldType.Time:
                case FieldType.TimeStamp:
                case FieldType.SmallDateTime:
                case FieldType.DateTime:
                case FieldType.BigDateTime:
                case FieldType.DateTimeOffset:
                    return FieldTypeOrientation.DateTime;
                case FieldType.Bit:
                    return FieldTypeOrientation.Boolean;
                case FieldType.UniqueIdentifier:
                    return FieldTypeOrientation.UniqueIdentifier;
                case FieldType.Text:
                case FieldType.NText:
                    return textSize ? FieldTypeOrientation.LargeText : FieldTypeOrientation.Text;
                case FieldType.Binary:
                case FieldType.VarBinary:
                case FieldType.Image:
                    return FieldTypeOrientation.Binary;
            }

            // Reached for Unknown, which has no case above.
            return FieldTypeOrientation.Unknown;
        }

        /// <summary>
        /// Classifies a CLR type by its TypeCode first. An enum reports its underlying integer code
        /// and so comes out as Integer. Nullable types such as int? report Object, and a null type
        /// reports Empty. Both go to the default branch, where only exact matches are recognised,
        /// and anything else yields Unknown.
        /// </summary>
        public static FieldTypeOrientation GetTypeOrientation(Type typConvert)
        {
            switch (Type.GetTypeCode(typConvert))
            {
                case TypeCode.Char:
                case TypeCode.String:
                    return FieldTypeOrientation.Text;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return FieldTypeOrientation.Numeric;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return FieldTypeOrientation.Integer;
                case TypeCode.DateTime:
                    return FieldTypeOrientation.DateTime;
                case TypeCode.Boolean:
                    return FieldTypeOrientation.Boolean;
                case TypeCode.Empty:
                default:
                    // This is an exact type comparison, so DateTimeOffset? is not matched and ends
                    // as Unknown.
                    if (typConvert == typeof(DateTimeOffset))
                        return FieldTypeOrientation.DateTime;

                    // TimeSpan is classed as DateTime, which matches FieldTypeToType mapping Time
                    // to TimeSpan.
                    if (typConvert == typeof(TimeSpan))
                        return FieldTypeOrientation.DateTime;

                    if (typConvert == typeof(Guid))
                        return FieldTypeOrientation.UniqueIdentifier;

                    // char[] counts as Text here, but TypeToFieldType has no branch for it and
                    // returns Unknown.
                    if (typConvert == typeof(char[]))
                        return FieldTypeOrientation.Text;

                    if (typConvert == typeof(byte[]))
                        return FieldTypeOrientation.Binary;
                    break;
            }

            return FieldTypeOrientation.Unknown;
        }

        /// <summary>
        /// Picks one FieldType per CLR type: string becomes NVarChar and char becomes NChar. Sbyte
        /// becomes TinyInt and byte becomes UnsignedTinyInt. Double becomes Float and float becomes
        /// Real. Nullable and unlisted types end as Unknown.
        /// </summary>
        public static FieldType TypeToFieldType(this Type typConvert)
        {
            switch (Type.GetTypeCode(typConvert))
            {
                case TypeCode.Boolean:
                    return FieldType.Bit;
                case TypeCode.DateTime:
                    return FieldType.DateTime;
                case TypeCode.Decimal:
                    return FieldType.Decimal;
                case TypeCode.Single:
                    return FieldType.Real;
                case TypeCode.Double:
                    return FieldType.Float;
                case TypeCode.Char:
                    return FieldType.NChar;
                case TypeCode.String:
                    return FieldType.NVarChar;
                case TypeCode.SByte:
                    return FieldType.TinyInt;
                case TypeCode.Int16:
                    return FieldType.SmallInt;
                case TypeCode.Int32:
                    return FieldType.Integer;
                case TypeCode.Int64:
                    return FieldType.BigInt;
                case TypeCode.Byte:
                    return FieldType.UnsignedTinyInt;
                case TypeCode.UInt16:
                    return FieldType.UnsignedSmallInt;
                case TypeCode.UInt32:
                    return FieldType.UnsignedInteger;
                case TypeCode.UInt64:
                    return FieldType.UnsignedBigInt;
                case TypeCode.Empty:
                default:
                    if (typConvert == typeof(DateTimeOffset))
                        return FieldType.DateTimeOffset;

                    if (typConvert == typeof(TimeSpan))
                        return FieldType.Time;

                    if (typConvert == typeof(Guid))
                        return FieldType.UniqueIdentifier;

                    // Because byte[] always becomes Image, a round trip of Binary through
                    // FieldTypeToType and back gives Image.
                    if (typConvert == typeof(byte[]))
                        return FieldType.Image;
                    break;
            }

            return FieldType.Unknown;
        }

        /// <summary>
        /// Unknown is the only named value without a case, so it returns null, as does any
        /// out-of-range cast value; callers must check the result before using it.
        /// </summary>
        public static Type FieldTypeToType(this FieldType ftConvert)
        {
            switch (ftConvert)
            {
                case FieldType.Char:
                case FieldType.NChar:
                case FieldType.VarChar:
                case FieldType.NVarChar:
                case FieldType.Text:
                case FieldType.NText:
                    return typeof(string);
                case FieldType.Binary:
                case FieldType.VarBinary:
                case FieldType.Image:
                case FieldType.TimeStamp:
                    return typeof(byte[]);
                case FieldType.Real:
                    return typeof(Single);
                case FieldType.Float:
                    return typeof(Double);
                case FieldType.Decimal:
                case FieldType.Money:
                case FieldType.SmallMoney:
                    return typeof(Decimal);
                case FieldType.Date:
                case FieldType.SmallDateTime:
                case FieldType.DateTime:
                case FieldType.BigDateTime:
                    return typeof(DateTime);
                case FieldType.DateTimeOffset:
                    return typeof(DateTimeOffset);
                case FieldType.Time:
                    return typeof(TimeSpan);
                case FieldType.Bit:
                    return typeof(Boolean);
                case FieldType.TinyInt:
                    return typeof(SByte);
                case FieldType.SmallInt:
                    return typeof(Int16);
                case FieldType.Integer:
                    return typeof(Int32);
                case FieldType.BigInt:
                    return typeof(Int64);
                case FieldType.UnsignedTinyInt:
                    return typeof(Byte);
                case FieldType.UnsignedSmallInt:
                    return typeof(UInt16);
                case FieldType.UnsignedInteger:
                    return typeof(UInt32);
                case FieldType.UnsignedBigInt:
                    return typeof(UInt64);
                case FieldType.UniqueIdentifier:
                    return typeof(Guid);
            }

            return null;
        }

        /// <summary>
        /// Changes the record in place and fills only values that are missing or below 1, with a
        /// null Size treated as 0. For example, an NVarChar with Size null becomes 250, a Char with
        /// Size 0 becomes 1, and Size 40 is left alone. Other types, including Binary and
        /// VarBinary, are left unchanged.
        /// </summary>
        public static void ConfigureDefaults(this WelmeLio.Core.Data.Schema.Shared.FieldRecord ftConvert)
        {
            switch (ftConvert.FieldType)
            {
                case FieldType.Char:
                case FieldType.NChar:
                    if ((ftConvert.Size ?? 0) < 1)
                        ftConvert.Size = 1;
                    break;
                case FieldType.VarChar:
                case FieldType.NVarChar:
                    if ((ftConvert.Size ?? 0) < 1)
                        ftConvert.Size = 250;
                    break;
                case FieldType.Decimal:
                    // Precision and scale are set together only when precision is missing, so a
                    // record with precision 12 keeps whatever scale it already has, even null.
                    if ((ftConvert.NumericPrecision ?? 0) < 1)
                    {
                        ftConvert.NumericPrecision = 10;
                        ftConvert.NumericScale = 5;
                    }
                    break;
            }
        }

    }
}
