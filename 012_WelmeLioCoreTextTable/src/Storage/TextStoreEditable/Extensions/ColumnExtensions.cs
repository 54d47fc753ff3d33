/*
 * Helpers that show a column's name and convert cell text to typed values according to the
 * column's TextType, using the given culture for dates and numbers. TryParseValue keeps whole
 * numbers as long and decimals as decimal, while TryParseValueF parses both as double. In both,
 * empty input counts as a successful parse with a null result. RandomValue creates sample text for
 * a column of each type.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using System;
using System.Globalization;
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
	public static class ColumnExtensions
	{ 
    /// <summary>
    /// A null column gives "???". An unnamed column shows its ordinal plus one in brackets, so
    /// Ordinal 2 gives "[3]". A whitespace name is returned as it is.
    /// </summary>
    public static string DisplayName( this Column colSource)
    {
      if( colSource == null)
        return "???";
      if( string.IsNullOrEmpty( colSource.Name))
      {
				return string.Format("[{0}]", colSource.Ordinal + 1);
			}
      return colSource.Name;
    }

    public static bool TryParseValue( this Column colSource, CultureInfo cultureInfo, string strInput, out object objRet)
    {
      return colSource.ColumnType.TryParseValue( cultureInfo, strInput, out objRet);
    }

		/// <summary>
		/// Empty or null input returns true with a null value. A TextType that matches no case
		/// returns false with a null value.
		/// </summary>
		public static bool TryParseValue( this TextType storageType, CultureInfo cultureInfo, string strInput, out object objRet)
		{
			objRet = null;
      if( string.IsNullOrEmpty(strInput))
        return true;

			bool bRet = false;
      switch( storageType)
      {
        case TextType.Text:
          objRet = strInput;
          bRet = true;
          break;
        case TextType.DateTime:
        {
          DateTime dateTime;
          if( DateTime.TryParse( strInput, cultureInfo, DateTimeStyles.None, out dateTime))
          {
            objRet = dateTime;
            bRet = true;
          }
          break;
        }
        case TextType.Date:
        {
          DateTime dateTime;
          if( DateTime.TryParse( strInput, cultureInfo, DateTimeStyles.None, out dateTime))
          {
            objRet = dateTime.Date;
            bRet = true;
          }
          break;
        }
        case TextType.Time:
        {
          DateTime dateTime;
          if( DateTime.TryParse( strInput, cultureInfo, DateTimeStyles.None, out dateTime))
          {
            // Keeps only the time of day on top of DateTime.MinValue, so any date part in the
            // input is dropped.
            objRet = DateTime.MinValue + dateTime.TimeOfDay;
            bRet = true;
          }
          break;
        }
        case TextType.Number:
        {
          long number;
          // NumberStyles.Number allows signs, thousands separators and a decimal point, but Int64
          // parsing accepts the point only when the fraction is zero. With an invariant-style
          // culture, "1,000" and "1.00" parse, while "1.5" fails.
          if( Int64.TryParse( strInput
              , NumberStyles.Number
              , cultureInfo
              , out number))
          {
            objRet = number;
            bRet = true;
          }
          break;
        }
        case TextType.Decimal:
        {
          decimal number;
          // NumberStyles.Any also accepts currency symbols, exponents and parentheses for negative
          // values.
          if( Decimal.TryParse( strInput
                    , NumberStyles.Any
                    , cultureInfo
                    , out number))
          {
            objRet = number;
            bRet = true;
          }
          break;
        }
        case TextType.Boolean:
        {
          bool boolValue;
          // Boolean parsing ignores the culture and accepts only "true" or "false", in any case
          // and with surrounding whitespace.
          if( Boolean.TryParse(strInput, out boolValue))
          {
            objRet = boolValue;
            bRet = true;
          }
          break;
        }
      }
      return bRet;
    }

		/// <summary>
		/// Same as TryParseValue, except that Number and Decimal columns both produce a double.
		/// </summary>
		public static bool TryParseValueF( this TextType storageType, CultureInfo cultureInfo, string strInput, out object objRet)
		{
			objRet = null;
      if( string.IsNullOrEmpty(strInput))
        return true;

			bool bRet = false;
      switch( storageType)
      {
        case TextType.Text:
          objRet = strInput;
          bRet = true;
          break;
        case TextType.DateTime:
        {
          DateTime dateTime;
          if( DateTime.TryParse( strInput, cultureInfo, DateTimeStyles.None, out dateTime))
          {
            objRet = dateTime;
            bRet = true;
          }
          break;
        }
        case TextType.Date:
        {
          DateTime dateTime;
          if( DateTime.TryParse( strInput, cultureInfo, DateTimeStyles.None, out dateTime))
          {
            objRet = dateTime.Date;
            bRet = true;
          }
          break;
        }
        case TextType.Time:
        {
          DateTime dateTime;
          if( DateTime.TryParse( strInput, cultureInfo, DateTimeStyles.None, out dateTime))
          {
            objRet = DateTime.MinValue + dateTime.TimeOfDay;
            bRet = true;
          }
          break;
        }
        case TextType.Number:
        case TextType.Decimal:
        {
          double number;
          if( double.TryParse( strInput
                    , NumberStyles.Any
                    , cultureInfo
                    , out number))
          {
            objRet = number;
            bRet = true;
          }
          break;
        }
        case TextType.Boolean:
        {
          bool boolValue;
          if( Boolean.TryParse(strInput, out boolValue))
          {
            objRet = boolValue;
            bRet = true;
          }
          break;
        }
      }
      return bRet;
    }

    /// <summary>
    /// Draws a value suited to the column type and returns it as text through ToString, which uses
    /// the current culture.
    /// </summary>
    public static string RandomValue( this Column colSource, Random rndGenerator)
    {
      object objRet;
      switch( colSource.ColumnType)
      {
        case TextType.Time:
        {
          // 10 000 Ticks make one millisecond (I went one full day)
          objRet = DateTime.MinValue.Add( new TimeSpan((long) (rndGenerator.NextDouble() * TimeSpan.TicksPerDay)));
          break;
        }
        case TextType.Date:
        {
          // Picks a day between zero and the current year plus 20, multiplied by 365 days, counted
          // from DateTime.MinValue.
          objRet = new DateTime( TimeSpan.TicksPerDay * (long) (rndGenerator.NextDouble() * (DateTime.Now.Year + 20) * 365));
          break;
        }
        case TextType.DateTime:
          // The constant is 20 years of 365 days in ticks, so the result lies between
          // DateTime.MinValue and about 20 years after now.
          objRet = new DateTime((long) (rndGenerator.NextDouble() * (DateTime.Now.Ticks + (20l*365l*24l*60l*60l*10000l*1000l))));
          break;
        case TextType.Number:
          // Next excludes its upper bound, so int.MaxValue itself is never produced.
          objRet = rndGenerator.Next( int.MinValue, int.MaxValue);
          break;
        case TextType.Decimal:
        {
          double dblMaxValue = 5000000;
          // Shifts a value from 0 to 5,000,000 down by half, giving a range from -2,500,000 up to
          // just under 2,500,000.
          objRet = (decimal) (rndGenerator.NextDouble() * dblMaxValue - (dblMaxValue/2));
          break;
        }
        case TextType.Boolean:
          objRet = rndGenerator.NextDouble() >= 0.5;
          break;
        default:
          objRet = string.Format("Random Value {0}", rndGenerator.Next( Int32.MaxValue));
          break;
      }
      return objRet.ToString();
    }
  }
}
