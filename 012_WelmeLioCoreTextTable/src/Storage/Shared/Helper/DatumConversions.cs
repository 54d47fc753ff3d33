/*
 * Checks and converts raw cell values against an IDatum column description, and parses text into
 * typed values by StorageType. TryConvertType is the entry point. It settles empty input by
 * AllowEmpty, sends strings to TryParseValue, formats non-strings for Text columns with
 * DatumFormat.ValueAsString, passes matching instances through unchanged and hands anything else
 * to Convert.ChangeType. The IDatum parsers report a ConversionResult and use the current culture.
 * The two StorageType overloads return a bool and take their culture from the caller.
 */
using WelmeLio.Core.TextTable.Storage.Shared.Constants;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System;
using System.Globalization;

namespace WelmeLio.Core.TextTable.Storage.Shared.Helper
{
    public static class DatumConversions
    {
        /// <summary>
        /// A null value counts as correct for every field. Otherwise the runtime type must be
        /// SystemType or derive from it or implement it. No numeric widening is applied, so a boxed
        /// int checked against a long SystemType gives false.
        /// </summary>
        public static bool IsCorrectType(this IDatum fieldSource, object objSource)
        {
            if (objSource == null)
                return true;
            return fieldSource.SystemType.IsInstanceOfType(objSource);
        }

        /// <summary>
        /// Returns the same object when it already fits SystemType, and null otherwise. A null
        /// result means either null input or a type mismatch, and callers cannot tell the two apart
        /// from the return value.
        /// </summary>
        public static object GetTypedValue(this IDatum fieldSource, object objSource)
        {
            if (objSource == null)
                return null;
            if (fieldSource.SystemType.IsInstanceOfType(objSource))
                return objSource;
            return null;
        }

        /// <summary>
        /// Normalizes any value for the field and reports the outcome. objRet only carries a value
        /// on Success or Truncation. The order of steps matters: emptiness is tested first so that
        /// AllowEmpty is enforced before any parsing, and strings are sent to the parser before the
        /// Text check so that DataSize truncation applies to them.
        /// </summary>
        public static ConversionResult TryConvertType(this IDatum fieldSource, object objSource, out object objRet)
        {
            objRet = null;
            // Only null and the empty string count as empty, so a whitespace string such as " "
            // goes on to parsing.
            if (IsEmpty(objSource))
            {
                if (!fieldSource.AllowEmpty)
                    return ConversionResult.Required;
                // Text fields store an empty string rather than null, while every other type
                // stores null.
                if (fieldSource.DataType == StorageType.Text)
                    objRet = string.Empty;
                return ConversionResult.Success;
            }
            if (objSource is string)
                return TryParseValue(fieldSource, objSource as string, out objRet);
            // A non-string value for a Text field is turned into its invariant text form. For
            // example, a double 1.5 becomes "1.5" and a byte[] becomes Base64.
            if (fieldSource.DataType == StorageType.Text)
            {
                objRet = fieldSource.ValueAsString(objSource);
                return ConversionResult.Success;
            }
            // A value that is already of SystemType, or derives from it, passes through unchanged.
            if (fieldSource.SystemType.IsInstanceOfType(objSource))
            {
                objRet = objSource;
                return ConversionResult.Success;
            }
            try
            {
                // This is the last resort for other types. For example, a boxed int 5 for a long
                // field becomes a long 5. ChangeType throws for types without a conversion and for
                // overflow or format problems, and every such exception maps to BadCast.
                objRet = Convert.ChangeType(objSource, fieldSource.SystemType, CultureInfo.CurrentCulture);
                return ConversionResult.Success;
            }
            catch (Exception)
            {
                return ConversionResult.BadCast;
            }
        }

        /// <summary>
        /// Parses text for the field's DataType using the current culture. Null or empty input
        /// gives Success with a null value, whatever AllowEmpty says. The result type follows
        /// DataType, not SystemType: Integer always gives a boxed long, Float a double, and Date or
        /// DateTime a DateTime. A DataType not listed, or a failed parse, gives BadCast.
        /// </summary>
        public static ConversionResult TryParseValue(this IDatum fieldSource, string strInput, out object objRet)
        {
            objRet = null;
            if (string.IsNullOrEmpty(strInput))
                return ConversionResult.Success;

            switch (fieldSource.DataType)
            {
                case StorageType.Text:
                    // A null DataSize means no limit. For example, DataSize 5 with "abcdefg" gives
                    // "abcde" and Truncation, and the shortened value is still handed back.
                    if (strInput.Length > fieldSource.DataSize.GetValueOrDefault(int.MaxValue))
                    {
                        objRet = strInput.Substring(0, fieldSource.DataSize.GetValueOrDefault(int.MaxValue));
                        return ConversionResult.Truncation;
                    }
                    else
                    {
                        objRet = strInput;
                        return ConversionResult.Success;
                    }
                case StorageType.Binary:
                case StorageType.TimeStamp:
                    try
                    {
                        // Binary and TimeStamp values are read as Base64, which is how DatumFormat
                        // writes byte arrays. Bad Base64 throws FormatException, which is reported
                        // as BadCast.
                        objRet = Convert.FromBase64String(strInput);
                        return ConversionResult.Success;
                    }
                    catch (FormatException)
                    {
                        return ConversionResult.BadCast;
                    }
                case StorageType.Time:
                    if (TimeSpan.TryParse(strInput, CultureInfo.CurrentCulture, out TimeSpan theTimeSpan))
                    {
                        objRet = theTimeSpan;
                        return ConversionResult.Success;
                    }
                    break;
                case StorageType.Date:
                case StorageType.DateTime:
                    // AllowWhiteSpaces tolerates spaces around and inside the text. Date fields
                    // also keep any time part that was parsed.
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime theDateTime))
                    {
                        objRet = theDateTime;
                        return ConversionResult.Success;
                    }
                    break;
                case StorageType.DateTimeOffset:
                    if (DateTimeOffset.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out DateTimeOffset theDateTimeOffset))
                    {
                        objRet = theDateTimeOffset;
                        return ConversionResult.Success;
                    }
                    break;
                case StorageType.Integer:
                    // NumberStyles.Integer accepts an optional sign and surrounding whitespace but
                    // no group separators and no decimal point, so "1,000" and "1.0" both fail.
                    if (long.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out long theInteger))
                    {
                        objRet = theInteger;
                        return ConversionResult.Success;
                    }
                    break;
                case StorageType.Float:
                    // Number plus AllowExponent accepts group separators, a decimal point and
                    // exponents. For example, "1.5e3" gives 1500 in a culture whose decimal
                    // separator is a point.
                    if (double.TryParse(strInput, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out double theFloat))
                    {
                        objRet = theFloat;
                        return ConversionResult.Success;
                    }
                    break;
                case StorageType.Decimal:
                    // Unlike Float, no exponent is allowed here, so "1e3" fails.
                    if (decimal.TryParse(strInput, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal theDecimal))
                    {
                        objRet = theDecimal;
                        return ConversionResult.Success;
                    }
                    break;
                case StorageType.Boolean:
                    // bool.TryParse accepts "true" and "false" in any letter case. Failing that, a
                    // byte value is read as a flag: "0" gives false and "2" gives true, while
                    // "256" and "-1" fall outside byte and end in BadCast.
                    if (bool.TryParse(strInput, out bool theBool))
                    {
                        objRet = theBool;
                        return ConversionResult.Success;
                    }
                    else if (byte.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out byte theByte))
                    {
                        objRet = theByte != 0;
                        return ConversionResult.Success;
                    }
                    break;
                case StorageType.UniqueIdentifier:
                    // Guid.TryParse accepts the usual GUID layouts, independent of culture.
                    if (Guid.TryParse(strInput, out Guid theGuid))
                    {
                        objRet = theGuid;
                        return ConversionResult.Success;
                    }
                    break;
            }
            return ConversionResult.BadCast;
        }
        
        /// <summary>
        /// Parses the same way as the IDatum overload but with a culture given by the caller and a
        /// plain bool result. Text input is returned whole, since there is no DataSize to truncate
        /// against. Null or empty input gives true with a null value.
        /// </summary>
        public static bool TryParseValue(this StorageType fieldSource, CultureInfo cultureInfo, string strInput, out object objRet)
        {
            objRet = null;
            if (string.IsNullOrEmpty(strInput))
                return true;

            switch (fieldSource)
            {
                case StorageType.Text:
                    objRet = strInput;
                    return true;
                case StorageType.Binary:
                case StorageType.TimeStamp:
                    try
                    {
                        objRet = Convert.FromBase64String(strInput);
                        return true;
                    }
                    catch (FormatException)
                    {
                        return false;
                    }
                case StorageType.Time:
                    if (TimeSpan.TryParse(strInput, cultureInfo, out TimeSpan theTimeSpan))
                    {
                        objRet = theTimeSpan;
                        return true;
                    }
                    break;
                case StorageType.Date:
                case StorageType.DateTime:
                    if (DateTime.TryParse(strInput, cultureInfo, DateTimeStyles.AllowWhiteSpaces, out DateTime theDateTime))
                    {
                        objRet = theDateTime;
                        return true;
                    }
                    break;
                case StorageType.DateTimeOffset:
                    if (DateTimeOffset.TryParse(strInput, cultureInfo, DateTimeStyles.AllowWhiteSpaces, out DateTimeOffset theDateTimeOffset))
                    {
                        objRet = theDateTimeOffset;
                        return true;
                    }
                    break;
                case StorageType.Integer:
                    if (long.TryParse(strInput, NumberStyles.Integer, cultureInfo, out long theInteger))
                    {
                        objRet = theInteger;
                        return true;
                    }
                    break;
                case StorageType.Float:
                    if (double.TryParse(strInput, NumberStyles.Number | NumberStyles.AllowExponent, cultureInfo, out double theFloat))
                    {
                        objRet = theFloat;
                        return true;
                    }
                    break;
                case StorageType.Decimal:
                    if (decimal.TryParse(strInput, NumberStyles.Number, cultureInfo, out decimal theDecimal))
                    {
                        objRet = theDecimal;
                        return true;
                    }
                    break;
                case StorageType.Boolean:
                    if (bool.TryParse(strInput, out bool theBool))
                    {
                        objRet = theBool;
                        return true;
                    }
                    else if (byte.TryParse(strInput, NumberStyles.Integer, cultureInfo, out byte theByte))
                    {
                        objRet = theByte != 0;
                        return true;
                    }
                    break;
                case StorageType.UniqueIdentifier:
                    if (Guid.TryParse(strInput, out Guid theGuid))
                    {
                        objRet = theGuid;
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Differs from TryParseValue only in that Integer, Float and Decimal are all parsed as
        /// double. So "12" gives a boxed double 12.0, and "1.5" succeeds even for the Integer type.
        /// Large integers and decimals lose any precision beyond what a double holds.
        /// </summary>
        public static bool TryParseValueF(this StorageType fieldSource, CultureInfo cultureInfo, string strInput, out object objRet)
        {
            objRet = null;
            if (string.IsNullOrEmpty(strInput))
                return true;

            switch (fieldSource)
            {
                case StorageType.Text:
                    objRet = strInput;
                    return true;
                case StorageType.Binary:
                case StorageType.TimeStamp:
                    try
                    {
                        objRet = Convert.FromBase64String(strInput);
                        return true;
                    }
                    catch (FormatException)
                    {
                        return false;
                    }
                case StorageType.Time:
                    if (TimeSpan.TryParse(strInput, cultureInfo, out TimeSpan theTimeSpan))
                    {
                        objRet = theTimeSpan;
                        return true;
                    }
                    break;
                case StorageType.Date:
                case StorageType.DateTime:
                    if (DateTime.TryParse(strInput, cultureInfo, DateTimeStyles.AllowWhiteSpaces, out DateTime theDateTime))
                    {
                        objRet = theDateTime;
                        return true;
                    }
                    break;
                case StorageType.DateTimeOffset:
                    if (DateTimeOffset.TryParse(strInput, cultureInfo, DateTimeStyles.AllowWhiteSpaces, out DateTimeOffset theDateTimeOffset))
                    {
                        objRet = theDateTimeOffset;
                        return true;
                    }
                    break;
                case StorageType.Integer:
                case StorageType.Float:
                case StorageType.Decimal:
                    if (double.TryParse(strInput, NumberStyles.Number | NumberStyles.AllowExponent, cultureInfo, out double theFloat))
                    {
                        objRet = theFloat;
                        return true;
                    }
                    break;
                case StorageType.Boolean:
                    if (bool.TryParse(strInput, out bool theBool))
                    {
                        objRet = theBool;
                        return true;
                    }
                    else if (byte.TryParse(strInput, NumberStyles.Integer, cultureInfo, out byte theByte))
                    {
                        objRet = theByte != 0;
                        return true;
                    }
                    break;
                case StorageType.UniqueIdentifier:
                    if (Guid.TryParse(strInput, out Guid theGuid))
                    {
                        objRet = theGuid;
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Null and the empty string are empty. Any other object is not, and that includes a
        /// whitespace string and DBNull.
        /// </summary>
        public static bool IsEmpty(object objInput)
        {
            if (objInput == null)
                return true;
            if (objInput is string)
                return string.IsNullOrEmpty(objInput as string);
            return false;
        }
    }
}
