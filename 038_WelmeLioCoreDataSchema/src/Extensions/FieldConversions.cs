/*
 * Checks raw values against a schema field and converts them to the type the field expects.
 * IsCorrectType and GetTypedValue only test whether a value already is an instance of the field's
 * DataType. TryConvertType is the general entry point: it settles empty input by the field's null
 * rules, sends strings to TryParseValue, and passes other values through or tries
 * Convert.ChangeType. TryParseValue picks a parser from the field's FieldType and reports the
 * outcome as a ConversionResult instead of throwing. All number and date parsing uses the current
 * culture, so the same text can parse differently under different regional settings.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using WelmeLio.Core.Data.Schema.Constants;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Model;
using WelmeLio.Core.Data.Schema.Shared;

namespace WelmeLio.Core.Data.Schema.Extensions
{
    public static class FieldConversions
    {
        /// <summary>
        /// Null passes whatever AllowNull says. DBNull.Value is not null, so it fails unless
        /// DataType accepts it. No widening is applied: a boxed long 5 fails for an int field.
        /// </summary>
        public static bool IsCorrectType(this IField fieldSource, Object objSource)
        {
            if (objSource == null)
            {
                return true; // null means no value
            }

            return (fieldSource.DataType.IsInstanceOfType(objSource));
        }

        /// <summary>
        /// Hands back the same object only when its type already matches, and null otherwise. A
        /// null result does not tell a null input apart from a mismatched one.
        /// </summary>
        public static Object GetTypedValue(this IField fieldSource, Object objSource)
        {
            if (objSource == null)
            { return null; }

            if (fieldSource.DataType.IsInstanceOfType(objSource))
            {
                return objSource;
            }

            return null;
        }

        /// <summary>
        /// The outcome is the return value and the converted value is in objRet, which stays null
        /// on BadCast or Required.
        /// </summary>
        public static ConversionResult TryConvertType(this IField fieldSource, Object objSource, out Object objRet)
        {
            objRet = null;
            // Only null and "" count as empty. A whitespace-only string goes on to parsing.
            if (IsEmpty(objSource))
            {
                if (fieldSource.AllowNull)
                {
                    // Nullable fields get DBNull.Value rather than null, a value a DataRow can
                    // store directly.
                    objRet = DBNull.Value;
                }
                else if (fieldSource.FieldType.GetFieldOrientation(false) == FieldTypeOrientation.Text)
                {
                    // A non-nullable text-oriented field accepts empty input as an empty string
                    // instead of reporting Required.
                    objRet = string.Empty;
                }
                else
                {
                    return ConversionResult.Required; // no value, but not allowed
                }
                return ConversionResult.Success;
            }

            if (objSource is string)
            {
                // Strings are always parsed by FieldType, even when DataType is string. That way
                // an over-long value for a Char field comes back as Truncation.
                return fieldSource.TryParseValue(objSource as string, out objRet);
            }

            // Not string based
            if (fieldSource.DataType.IsInstanceOfType(objSource))  // well that was easy!
            {
                objRet = objSource;
                return ConversionResult.Success;
            }

            // Not string-based, but not the correct type, try conversion
            try
            {
                // The source must be IConvertible. For example, a boxed int 42 for a long field
                // becomes 42L, while 300 for a byte field throws an overflow that is caught below.
                objRet = Convert.ChangeType(objSource, fieldSource.DataType, CultureInfo.CurrentCulture );
                return ConversionResult.Success;
            }
            catch (Exception )
            {
                // Every exception, including overflow and invalid cast, is reported as BadCast.
                return ConversionResult.BadCast;
            }
        }

        /// <summary>
        /// Field types without a case, and text the chosen parser rejects, fall through to BadCast
        /// at the end.
        /// </summary>
        public static ConversionResult TryParseValue(this IField fieldSource, string strInput, out object objRet)
        {
            objRet = null;
            // objRet stays null here, not DBNull, and AllowNull is not checked on this path.
            if (string.IsNullOrEmpty(strInput))
            {
                // empty string is always acceptable, and does not result in a value
                return ConversionResult.Success;
            }
            FieldType intFieldType = fieldSource.FieldType;
            switch (intFieldType)
            {
                case FieldType.Char:
                case FieldType.NChar:
                case FieldType.VarChar:
                case FieldType.NVarChar:

                    // If input is greater than specified field size, size is truncated to fit
                    if (strInput.Length > fieldSource.Size.GetValueOrDefault(int.MaxValue))
                    {
                        // A field without Size has no limit (int.MaxValue). With Size 5, "Hello
                        // world" yields "Hello" and Truncation; the shortened value is still
                        // returned in objRet.
                        objRet = strInput.Substring(0, fieldSource.Size.GetValueOrDefault(int.MaxValue));
                        return ConversionResult.Truncation;
                    }
                    else
                    {
                        objRet = strInput;
                        return ConversionResult.Success;
                    }
                case FieldType.Real:
                    float fltReturn;
                    // Number with AllowExponent accepts a sign, group separators, a decimal point
                    // and exponents such as "1.5e3".
                    if (Single.TryParse(strInput, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out fltReturn))
                    {
                        objRet = fltReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.Float:
                    double dblreturn;
                    if (Double.TryParse(strInput, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out dblreturn))
                    {
                        objRet = dblreturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.Decimal:
                case FieldType.Money:
                case FieldType.SmallMoney:
                    decimal decreturn;
                    // NumberStyles.Number has no exponent flag, so "1e3" fails for decimal and
                    // money fields. No range check is made for Money or SmallMoney.
                    if (Decimal.TryParse(strInput, NumberStyles.Number, CultureInfo.CurrentCulture, out decreturn))
                    {
                        objRet = decreturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.TinyInt:
                    sbyte sbReturn;
                    // TinyInt parses as a signed byte (-128 to 127), so "200" gives BadCast.
                    // Integer styles also reject group separators and decimal points, so "1,000"
                    // and "5.0" fail for every integer type.
                    if (sbyte.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out sbReturn))
                    {
                        objRet = sbReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.SmallInt:
                    short shrReturn;
                    if (short.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out shrReturn))
                    {
                        objRet = shrReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.Integer:
                    int intReturn;
                    if (int.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out intReturn))
                    {
                        objRet = intReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.BigInt:
                    long lngReturn;
                    if (Int64.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out lngReturn))
                    {
                        objRet = lngReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.UnsignedTinyInt:
                    byte bReturn;
                    // UnsignedTinyInt uses byte, so 0 to 255 is accepted.
                    if (byte.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out bReturn))
                    {
                        objRet = bReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.UnsignedSmallInt:
                    ushort ushReturn;
                    if (ushort.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out ushReturn))
                    {
                        objRet = ushReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.UnsignedInteger:
                    UInt32 unitReturn;
                    if (UInt32.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out unitReturn))
                    {
                        objRet = unitReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.UnsignedBigInt:
                    UInt64 unlngReturn;
                    if (UInt64.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out unlngReturn))
                    {
                        objRet = unlngReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.Text:
                case FieldType.NText:
                    // Long text types take the string as-is, with no Size check.
                    objRet = strInput;
                    return ConversionResult.Success;
                case FieldType.Binary:
                case FieldType.VarBinary:
                case FieldType.Image:
                    // implies baase-64 encoded string
                    try
                    {
                        // The string is decoded as Base64 into a byte array. Invalid Base64 gives
                        // BadCast, and the decoded length is not checked against Size.
                        objRet = Convert.FromBase64String(strInput);
                        return ConversionResult.Success;
                    }
                    catch (FormatException)
                    {
                        return ConversionResult.BadCast;
                    }

                case FieldType.Date:
                case FieldType.Time:
                case FieldType.SmallDateTime:
                case FieldType.DateTime:
                case FieldType.BigDateTime:
                    DateTime dtReturn;
                    // Every date and time kind, Time included, parses to DateTime. For example,
                    // "14:30" gives today's date at 14:30.
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dtReturn))
                    {
                        objRet = dtReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.TimeStamp:
                    TimeSpan tspnReturn;
                    // TimeStamp is parsed as a TimeSpan. For example, "1.02:03:04" is 1 day, 2
                    // hours, 3 minutes and 4 seconds.
                    if (TimeSpan.TryParse(strInput, CultureInfo.CurrentCulture, out tspnReturn))
                    {
                        objRet = tspnReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.DateTimeOffset:
                    DateTimeOffset dtoReturn;
                    if (DateTimeOffset.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dtoReturn))
                    {
                        objRet = dtoReturn;
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.Bit:
                    Boolean blnReturn;
                    // "true" and "FALSE" are accepted regardless of case.
                    if (Boolean.TryParse(strInput, out blnReturn))
                    {
                        objRet = blnReturn;
                        return ConversionResult.Success;
                    }

                    byte btBoolReturn;
                    // The numeric fallback maps "0" to false and "1" through "255" to true, while
                    // "-1" and "256" fail.
                    if (byte.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out btBoolReturn))
                    {
                        objRet = (btBoolReturn != 0);
                        return ConversionResult.Success;
                    }
                    break;
                case FieldType.UniqueIdentifier:
                    Guid guidReturn;
                    if (Guid.TryParse(strInput, out guidReturn))
                    {
                        objRet = guidReturn;
                        return ConversionResult.Success;
                    }

                    break;
            }

            return ConversionResult.BadCast;
        }

        /// <summary>
        /// DBNull.Value and whitespace strings are not empty here, only null and "".
        /// </summary>
        public static bool IsEmpty(Object objInput)
        {
            if (objInput == null)
                return true;

            if (objInput is string)
            {
                return string.IsNullOrEmpty(objInput as string);
            }
            return false;
        }
    }
}
