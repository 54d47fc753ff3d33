/*
 * Checks raw values, often text, and converts them into the runtime type a column expects,
 * reporting the outcome as a ConversionResult instead of throwing. TryConvertType is the entry
 * point: it tests empty input against the column's AllowEmpty flag, sends strings to
 * TryParseValue, turns non-strings into text for Text columns through ValueAsString, passes
 * through values that already have the expected type and tries Convert.ChangeType for the rest.
 * TryParseValue picks a parser by storage type, using the current culture for numbers and dates
 * and Base64 for binary data.
 */
using System;
using System.Globalization;

using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.TextTable.Storage.DataStore.Constants;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;

namespace WelmeLio.Core.Data.Schema.Extensions
{
   public static class DatumConversions
   {
      /// <summary>
      /// Null counts as matching any column; otherwise the value must be an instance of SystemType,
      /// and no conversion is attempted.
      /// </summary>
      public static bool IsCorrectType(this IDatum fieldSource, object objSource)
      {
         if (objSource == null)
            return true;

         return fieldSource.SystemType.IsInstanceOfType(objSource);
      }

      /// <summary>
      /// Returns the value unchanged only if it already has the expected type and null otherwise,
      /// so a mismatch and a null input look the same to the caller.
      /// </summary>
      public static object GetTypedValue(this IDatum fieldSource, object objSource)
      {
         if (objSource == null)
            return null;

         if (fieldSource.SystemType.IsInstanceOfType(objSource))
            return objSource;

         return null;
      }

      public static ConversionResult TryConvertType(this IDatum fieldSource, object objSource, out object objRet)
      {
         objRet = null;

         // Null and the empty string are caught here, so they never reach TryParseValue from this
         // path.
         if( IsEmpty(objSource) )
         {
            if( !fieldSource.AllowEmpty )
               return ConversionResult.Required;

            // An allowed empty value becomes the empty string in a Text column and stays null in
            // every other type.
            if (fieldSource.DataType == StorageType.Text)
               objRet = string.Empty;
            return ConversionResult.Success;
         }

         if (objSource is string)
            return TryParseValue(fieldSource, objSource as string, out objRet);

         // Any non-string value for a Text column is turned into text, e.g. the double 12.5
         // becomes "12.5" through the invariant-culture formatter.
         if (fieldSource.DataType == StorageType.Text)
         {
            objRet = fieldSource.ValueAsString(objSource);
            return ConversionResult.Success;
         }

         if (fieldSource.SystemType.IsInstanceOfType(objSource))
         {
            objRet = objSource;
            return ConversionResult.Success;
         }

         try
         {
            // Covers values of some other type, such as a number of a different numeric type than
            // the column expects; any exception from the conversion, such as an overflow or an
            // unsupported pair of types, is reported as BadCast.
            objRet = Convert.ChangeType(objSource, fieldSource.SystemType, CultureInfo.CurrentCulture);
            return ConversionResult.Success;
         }
         catch (Exception )
         {
            return ConversionResult.BadCast;
         }
      }

      public static ConversionResult TryParseValue(this IDatum fieldSource, string strInput, out object objRet)
      {
         objRet = null;

         // Called directly, an empty string succeeds with null whatever AllowEmpty says; only
         // TryConvertType checks that flag.
         if (string.IsNullOrEmpty(strInput))
            return  ConversionResult.Success;

         switch (fieldSource.DataType)
         {
            case StorageType.Text:
               {
                  // A null DataSize means no limit. With DataSize 5, "abcdefg" is cut to "abcde"
                  // and reported as Truncation, and the cut value is still handed back.
                  if ( strInput.Length > (fieldSource.DataSize ?? int.MaxValue) )
                  {
                     objRet = strInput.Substring(0, (fieldSource.DataSize ?? int.MaxValue));
                     return ConversionResult.Truncation;
                  }

                  objRet = strInput;
                  return ConversionResult.Success;
               }

            case StorageType.Binary:
            case StorageType.TimeStamp:
               {
                  // Both storage types carry raw bytes as Base64, the same form FormatBytes
                  // writes; malformed text is reported as BadCast.
                  try
                  {
                     objRet = Convert.FromBase64String(strInput);
                     return ConversionResult.Success;
                  }
                  catch ( FormatException )
                  {
                     return  ConversionResult.BadCast;
                  }
               }

            case StorageType.Time:
               {
                  if (TimeSpan.TryParse(strInput, CultureInfo.CurrentCulture, out TimeSpan dt))
                  {
                     objRet = dt;
                     return ConversionResult.Success;
                  }
               }
               // A failed parse breaks out to the BadCast return at the end, and the other parsing
               // cases below work the same way.
               break;

            case StorageType.Date:
            // Both types parse into a DateTime, so a Date column can also receive a time of day
            // from the input.
            case StorageType.DateTime:
               {
                  if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime dtsDate))
                  {
                     objRet = dtsDate;
                     return ConversionResult.Success;
                  }
               }
               break;

            case StorageType.DateTimeOffset:
               {
                  if (DateTimeOffset.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out DateTimeOffset dtso))
                  {
                     objRet = dtso;
                     return ConversionResult.Success;
                  }
               }
               break;

            case StorageType.Integer:
               {
                  if (Int64.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out Int64 lVal))
                  {
                     objRet = lVal;
                     return ConversionResult.Success;
                  }
               }
               break;

            case StorageType.Float:
               {
                  // Allows thousands separators and exponents, so under a culture with '.' as its
                  // decimal separator "1.5e3" gives 1500.
                  if (Double.TryParse(strInput, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out Double dblVal))
                  {
                     objRet = dblVal;
                     return ConversionResult.Success;
                  }
               }
               break;

            case StorageType.Decimal:
               {
                  // NumberStyles.Number has no exponent flag, so "1e3" fails here although a Float
                  // column accepts it.
                  if (Decimal.TryParse(strInput, NumberStyles.Number, CultureInfo.CurrentCulture, out Decimal decMoney))
                  {
                     objRet = decMoney;
                     return ConversionResult.Success;
                  }
               }
               break;

            case StorageType.Boolean:
               {
                  // Accepts "true" or "false" in any case; failing that, a number from 0 to 255
                  // counts, 0 meaning false and any other value true, so "2" is true and "256"
                  // ends as BadCast.
                  if (Boolean.TryParse(strInput, out Boolean flagVal))
                  {
                     objRet = flagVal;
                     return ConversionResult.Success;
                  }

                  if (Byte.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out Byte byteVal))
                  {
                     objRet = (byteVal != 0);
                     return ConversionResult.Success;
                  }
               }
               break;

            case StorageType.UniqueIdentifier:
               {
                  if (Guid.TryParse(strInput, out Guid guidVal))
                  {
                     objRet = guidVal;
                     return ConversionResult.Success;
                  }
               }
               break;
         }

         // Storage types with no case above also end here.
         return ConversionResult.BadCast;
      }

      /// <summary>
      /// Only null and the empty string count as empty; whitespace or DBNull does not.
      /// </summary>
      public static bool IsEmpty(object objInput)
      {
         if (objInput == null)
            return true;

         if (objInput is string && string.IsNullOrEmpty(objInput as string))
            return true;

         return false;
      }
   }
}
