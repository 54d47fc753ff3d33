/*
 * Extension helpers that check and convert raw values against a DataColumn's DataType before they
 * are stored. TryConvertType is the main entry point. It maps empty input to DBNull or a type
 * default, sends strings to TryParseValue, keeps values that already match the type, and otherwise
 * tries Convert.ChangeType. IsEmpty and GetDefault are the shared building blocks. The Try methods
 * report failure through their bool result instead of throwing.
 */
using System;
using System.Data;
using System.Globalization;

namespace WelmeLio.Core.Data.Persistance.Common
{
  public static class DataDataColumnExtensions
  {
    /// <summary>
    /// Null counts as correct. DBNull.Value is not null, so it passes only when the column type
    /// itself accepts it.
    /// </summary>
    public static bool IsCorrectType(this DataColumn colSource, object objSource)
    {
      if (objSource == null)
        return true;

      return colSource.DataType.IsInstanceOfType(objSource);
    }

    /// <summary>
    /// Returns null both for null input and for a value of the wrong type, so callers cannot tell
    /// the two cases apart.
    /// </summary>
    public static object GetTypedValue(this DataColumn colSource, object objSource)
    {
      if (objSource == null)
        return null;

      if (colSource.DataType.IsInstanceOfType(objSource))
        return objSource;

      return null;
    }

    /// <summary>
    /// The order of checks matters. Empty strings have to be caught before the string branch, and
    /// strings have to be parsed rather than passed to Convert.ChangeType.
    /// </summary>
    public static bool TryConvertType(this DataColumn colSource, object objSource, out object objRet)
    {
      objRet = null;

      if (IsEmpty(objSource))
      {
        // Empty. Empty or not allowed.
        if (colSource.AllowDBNull)
          objRet = DBNull.Value;
        else
          objRet = GetDefault(colSource.DataType);

        return true;
      }

      // This branch takes every non-empty string, including those bound for a String column, which
      // the String case hands back unchanged.
      if (objSource is string)
        return TryParseValue(colSource, objSource as string, out objRet);

      if (colSource.DataType.IsInstanceOfType(objSource))
      {
        objRet = objSource;
        return true;
      }

      // For example, a long of 42 for an Int32 column converts to the int 42. A long above
      // int.MaxValue throws OverflowException, which is swallowed, and the method returns false.
      try
      {
        objRet = Convert.ChangeType(objSource, colSource.DataType, CultureInfo.CurrentCulture);
        return true;
      }
      catch (Exception)
      {
      }

      return false;
    }

    /// <summary>
    /// Empty input returns true with objRet left null, not DBNull. This differs from
    /// TryConvertType's handling of empty values.
    /// </summary>
    public static bool TryParseValue(this DataColumn colSource, string strInput, out object objRet)
    {
      objRet = null;

      if (string.IsNullOrEmpty(strInput))
        return true;

      bool booRet = false;

      switch (Type.GetTypeCode(colSource.DataType))
      {
        case TypeCode.Boolean:
          // bool.TryParse accepts only "True" or "False", ignoring case and surrounding
          // whitespace, so "1" or "yes" fails.
          if (bool.TryParse(strInput, out bool boo))
          {
            objRet = boo;
            booRet = true;
          }
          break;
        case TypeCode.Char:
          if (char.TryParse(strInput, out char cha))
          {
            objRet = cha;
            booRet = true;
          }
          break;
        case TypeCode.SByte:
          if (sbyte.TryParse(strInput, out sbyte i8))
          {
            objRet = i8;
            booRet = true;
          }
          break;
        case TypeCode.Byte:
          if (byte.TryParse(strInput, out byte iu8))
          {
            objRet = iu8;
            booRet = true;
          }
          break;
        case TypeCode.Int16:
          if (short.TryParse(strInput, out short i16))
          {
            objRet = i16;
            booRet = true;
          }
          break;
        case TypeCode.UInt16:
          if (ushort.TryParse(strInput, out ushort iu16))
          {
            objRet = iu16;
            booRet = true;
          }
          break;
        case TypeCode.Int32:
          if (int.TryParse(strInput, out int i32))
          {
            objRet = i32;
            booRet = true;
          }
          break;
        case TypeCode.UInt32:
          if (uint.TryParse(strInput, out uint iu32))
          {
            objRet = iu32;
            booRet = true;
          }
          break;
        case TypeCode.Int64:
          if (long.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out long i64))
          {
            objRet = i64;
            booRet = true;
          }
          break;
        case TypeCode.UInt64:
          if (ulong.TryParse(strInput, out ulong uI64))
          {
            objRet = uI64;
            booRet = true;
          }
          break;
        case TypeCode.Single:
          if (float.TryParse(strInput, out float s))
          {
            objRet = s;
            booRet = true;
          }
          break;
        case TypeCode.Double:
          if (double.TryParse(strInput, out double d))
          {
            objRet = d;
            booRet = true;
          }
          break;
        case TypeCode.Decimal:
          // NumberStyles.Any lets decimal input include thousands separators, currency symbols and
          // exponents, which the other numeric cases do not pass explicitly.
          if (decimal.TryParse(strInput, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal dec))
          {
            objRet = dec;
            booRet = true;
          }
          break;
        case TypeCode.DateTime:
          if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dateRet))
          {
            objRet = dateRet;
            booRet = true;
          }
          break;
        case TypeCode.String:
          objRet = strInput;
          booRet = true;
          break;
        // Types with no parse rule fall through with booRet still false, so conversion fails.
        case TypeCode.Empty:
        case TypeCode.Object:
        case TypeCode.DBNull:
          break;
        default:
          break;
      }

      return booRet;
    }

    /// <summary>
    /// Only null and "" count as empty. Whitespace strings and DBNull.Value do not.
    /// </summary>
    public static bool IsEmpty(object objInput)
    {
      // Empty string for strings.
      if (objInput == null)
        return true;

      if (objInput is string)
        return string.IsNullOrEmpty(objInput as string);

      return false;
    }

    public static object GetDefault(Type type)
    {
      // Activator boxes the zero value, for example 0 for int or DateTime.MinValue for DateTime.
      if (type.IsValueType)
        return Activator.CreateInstance(type);

      return null;
    }
  }
}
