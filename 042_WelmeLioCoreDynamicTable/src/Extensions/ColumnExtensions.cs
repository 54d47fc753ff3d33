using System;
using System.Globalization;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Extensions
{
    /// <summary>
    /// Extension methods for Column class
    /// </summary>
    public static class ColumnExtensions
    {
        /// <summary>
        /// Validates if object is of correct type for the column
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="objSource">Object to validate</param>
        /// <returns>True if object is of correct type</returns>
        public static bool IsCorrectType(this Column colSource, object objSource)
        {
            if (objSource == null) return true; // null values are always accepted
            
            // Only the runtime type is checked; a value that could be converted, such as an int
            // for a Number column, is still rejected here.
            return colSource.SystemType.IsInstanceOfType(objSource);
        }

        /// <summary>
        /// Gets the value in the correct type, returns null if invalid
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="objSource">Source object</param>
        /// <returns>Typed value or null</returns>
        public static object GetTypedValue(this Column colSource, object objSource)
        {
            if (objSource == null) return null;
            
            // Values of another type give null, the same as a null input, so callers cannot tell
            // the two apart.
            if (colSource.SystemType.IsInstanceOfType(objSource))
                return objSource;
            
            return null;
        }

        /// <summary>
        /// Converts an object to the correct type based on column type
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="objSource">Source object</param>
        /// <param name="objRet">Converted object</param>
        /// <returns>True if conversion successful</returns>
        public static bool TryConvertType(this Column colSource, object objSource, out object objRet)
        {
            objRet = null;
            
            // A null result with true means "empty value accepted", which callers must tell apart
            // from a failed conversion (false).
            if (objSource == null) return true; // null values are always accepted
            
            // String values need to be parsed into the corresponding type
            if (objSource is string)
                return TryParseValue(colSource, (string)objSource, out objRet);
            
            // Check if it matches exactly
            if (colSource.SystemType.IsInstanceOfType(objSource))
            {
                // Reached only when the value already has the column's system type, so the
                // DateTime casts in the Date and Time branches hold.
                switch (colSource.ColumnType)
                {
                    case Column.StorageType.Date:
                        // Date columns keep only the date part, so 2020-05-04 17:45 is stored as
                        // 2020-05-04 00:00.
                        objRet = ((DateTime)objSource).Date;
                        break;
                        
                    case Column.StorageType.Time:
                        DateTime dt = DateTime.MinValue;
                        // Time values are carried on DateTime.MinValue so only the time of day
                        // matters: 14:30 on any date becomes 0001-01-01 14:30.
                        objRet = dt.Add(((DateTime)objSource).TimeOfDay);
                        break;
                        
                    default:
                        objRet = objSource;
                        break;
                }
                return true;
            }
            
            try
            {
                // Try to convert the object to the correct type
                if (colSource.ColumnType == Column.StorageType.Number)
                {
                    // Number columns go through double and are floored, not rounded: 2.9 becomes 2
                    // and -2.1 becomes -3. An overflowing cast to long does not throw here, so the
                    // result is not range checked.
                    objRet = (long)Math.Floor((double)Convert.ChangeType(objSource, typeof(double), CultureInfo.CurrentCulture));
                }
                else
                {
                    // Any failure of Convert.ChangeType (invalid cast, format or overflow) is
                    // caught below and reported as false with objRet left null.
                    objRet = Convert.ChangeType(objSource, colSource.SystemType, CultureInfo.CurrentCulture);
                }
                return true;
            }
            catch (Exception) // Conversion failed
            {
                return false;
            }
        }

        /// <summary>
        /// Parses a string value into the correct type for Column
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="strInput">String to parse</param>
        /// <param name="objRet">Parsed value</param>
        /// <returns>True if parsing successful</returns>
        public static bool TryParseValue(this Column colSource, string strInput, out object objRet)
        {
            objRet = null;
            // Null and empty text both give true with a null value, so an empty cell is always
            // accepted whatever the column type.
            if (string.IsNullOrEmpty(strInput)) return true; // nulls are always acceptable
            
            bool bRet = false;
            
            switch (colSource.ColumnType)
            {
                case Column.StorageType.Text:
                    objRet = strInput;
                    bRet = true;
                    break;
                    
                case Column.StorageType.DateTime:
                    // Parse date time
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValue))
                    {
                        objRet = dtValue;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Date:
                    // Parse date only
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValue2))
                    {
                        objRet = dtValue2.Date;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Time:
                    // Parse time of day
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValue3))
                    {
                        // The parsed date is dropped and the time is placed on DateTime.MinValue,
                        // matching how TryConvertType stores Time values.
                        objRet = DateTime.MinValue + dtValue3.TimeOfDay;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Number:
                    // Parse as whole number
                    if (long.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out long lngValue))
                    {
                        objRet = lngValue;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Currency:
                case Column.StorageType.Percent:
                case Column.StorageType.Decimal:
                    // Parse as decimal
                    if (decimal.TryParse(strInput, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal decValue))
                    {
                        objRet = decValue;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Boolean:
                    // Parse as boolean - could be true/false or specific format values
                    if (TryParseBooleanFormat(strInput, colSource.Format, out bool blnValue))
                    {
                        objRet = blnValue;
                        bRet = true;
                    }
                    else if (bool.TryParse(strInput, out blnValue))
                    {
                        objRet = blnValue;
                        bRet = true;
                    }
                    break;
            }
            
            return bRet;
        }

        /// <summary>
        /// Gets converted typed value using storage type
        /// </summary>
        /// <param name="storageType">Column storage type</param>
        /// <param name="objSource">Source object</param>
        /// <returns>Converted value or null</returns>
        public static object GetConvertedTypedValue(this Column.StorageType storageType, object objSource)
        {
            if (objSource == null) return null;
            
            object result;
            // A failed conversion and a null input both give null here.
            return storageType.TryConvertType(objSource, out result) ? result : null;
        }

        /// <summary>
        /// Converts an object to the correct type based on storage type
        /// </summary>
        /// <param name="storageType">Column storage type</param>
        /// <param name="objSource">Source object</param>
        /// <param name="objRet">Converted object</param>
        /// <returns>True if conversion successful</returns>
        public static bool TryConvertType(this Column.StorageType storageType, object objSource, out object objRet)
        {
            objRet = null;
            if (objSource == null) return true;
            
            // String values need to be parsed into the corresponding type
            if (objSource is string)
                return TryParseValue(storageType, (string)objSource, out objRet);
            
            // The expected system type comes from the storage type, as there is no Column to ask.
            Type systemType = Column.ColumnTypeToSystemType(storageType);
            
            // Check if it matches exactly
            if (systemType.IsInstanceOfType(objSource))
            {
                // Same normalisation as the Column overload: Date drops the time and Time is moved
                // onto DateTime.MinValue.
                switch (storageType)
                {
                    case Column.StorageType.Date:
                        objRet = ((DateTime)objSource).Date;
                        break;
                        
                    case Column.StorageType.Time:
                        DateTime dt = DateTime.MinValue;
                        objRet = dt.Add(((DateTime)objSource).TimeOfDay);
                        break;
                        
                    default:
                        objRet = objSource;
                        break;
                }
                return true;
            }
            
            try
            {
                if (storageType == Column.StorageType.Number)
                {
                    // Number values are floored through double, so 7.99 becomes 7 and -0.5 becomes
                    // -1.
                    objRet = (long)Math.Floor((double)Convert.ChangeType(objSource, typeof(double), CultureInfo.CurrentCulture));
                }
                else
                {
                    objRet = Convert.ChangeType(objSource, systemType, CultureInfo.CurrentCulture);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses a string value into the correct type for StorageType
        /// </summary>
        /// <param name="storageType">Column storage type</param>
        /// <param name="strInput">String to parse</param>
        /// <param name="objRet">Parsed value</param>
        /// <returns>True if parsing successful</returns>
        public static bool TryParseValue(this Column.StorageType storageType, string strInput, out object objRet)
        {
            objRet = null;
            if (string.IsNullOrEmpty(strInput)) return true;
            
            bool bRet = false;
            
            switch (storageType)
            {
                case Column.StorageType.Text:
                    objRet = strInput;
                    bRet = true;
                    break;
                    
                case Column.StorageType.DateTime:
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValue))
                    {
                        objRet = dtValue;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Date:
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValue2))
                    {
                        objRet = dtValue2.Date;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Time:
                    if (DateTime.TryParse(strInput, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dtValue3))
                    {
                        objRet = DateTime.MinValue + dtValue3.TimeOfDay;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Number:
                    if (long.TryParse(strInput, NumberStyles.Integer, CultureInfo.CurrentCulture, out long lngValue))
                    {
                        objRet = lngValue;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Currency:
                case Column.StorageType.Percent:
                case Column.StorageType.Decimal:
                    if (decimal.TryParse(strInput, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal decValue))
                    {
                        objRet = decValue;
                        bRet = true;
                    }
                    break;
                    
                case Column.StorageType.Boolean:
                    // Without a Column there is no format, so only "true" and "false" (any case)
                    // are accepted, unlike the Column overload.
                    if (bool.TryParse(strInput, out bool blnValue))
                    {
                        objRet = blnValue;
                        bRet = true;
                    }
                    break;
            }
            
            return bRet;
        }

        /// <summary>
        /// Determines if a value is considered "empty"
        /// </summary>
        /// <param name="objInput">Non-formatted object value to check</param>
        /// <returns>True if value is empty</returns>
        public static bool IsEmpty(this object objInput)
        {
            if (objInput == null) return true;
            // Only null and "" count as empty; whitespace, zero and false are not empty here.
            return objInput is string && string.IsNullOrEmpty((string)objInput);
        }

        /// <summary>
        /// Determines if a value is considered "empty" or contains only whitespace characters
        /// </summary>
        /// <param name="objInput">Non-formatted object value to check</param>
        /// <returns>True if value is empty or only whitespace</returns>
        public static bool IsEmptyOrWhiteSpace(this object objInput)
        {
            if (objInput == null) return true;
            return objInput is string && string.IsNullOrWhiteSpace((string)objInput);
        }

        /// <summary>
        /// Determines if a tick should be displayed for boolean values
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="objInput">Object value to check</param>
        /// <returns>True if tick should be displayed</returns>
        public static bool ShouldDisplayTick(this Column colSource, object objInput)
        {
            if (objInput == null) return false;
            // A Format starting with "T" switches the tick off. Format is used without a null
            // check, so it must not be null.
            return colSource.ColumnType == Column.StorageType.Boolean && 
                   !colSource.Format.StartsWith("T");
        }

        /// <summary>
        /// Formats a value for display according to the column format
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="objInput">Value to format</param>
        /// <returns>Formatted string for display</returns>
        public static string FormatValueForDisplay(this Column colSource, object objInput)
        {
            // Empty values show the column's NullText and are never passed to the formatter.
            if (IsEmpty(objInput)) return colSource.NullText;
            
            if (colSource.Format.Length > 0)
            {
                // Only values that already have the column's type are formatted; anything else
                // falls through to ToString below.
                object objValue = GetTypedValue(colSource, objInput);
                if (objValue != null)
                {
                    if (colSource.ColumnType == Column.StorageType.Boolean)
                    {
                        // Special handling for boolean formats like "Yes;No"
                        string[] strParts = colSource.Format.Split(';');
                        // A format with no ';' (such as "Y") gives a single part and falls through
                        // to ToString.
                        if (strParts.Length > 1)
                        {
                            // Two parts are read as "true;false"; with three or more, parts 1 and
                            // 2 are used, so "X;Yes;No" shows Yes and No and part 0 is skipped.
                            int iTrueIndex = strParts.Length > 2 ? 1 : 0;
                            int iFalseIndex = strParts.Length > 2 ? 2 : 1;
                            return (bool)objValue ? strParts[iTrueIndex] : strParts[iFalseIndex];
                        }
                    }
                    else
                    {
                        // The format becomes a composite item, so "N2" gives "{0:N2}". A format
                        // holding braces can make string.Format throw.
                        return string.Format("{0:" + colSource.Format + "}", objValue);
                    }
                }
            }
            
            return objInput.ToString();
        }

        /// <summary>
        /// Tests if a format string is valid for the given column type
        /// </summary>
        /// <param name="storageType">Column storage type</param>
        /// <param name="strFormat">Format string to test</param>
        /// <returns>True if format is valid</returns>
        public static bool IsDisplayFormatValid(this Column.StorageType storageType, string strFormat)
        {
            // An empty format is always valid, since display then falls back to ToString.
            if (string.IsNullOrEmpty(strFormat)) return true;
            
            try
            {
                object objTest;
                switch (storageType)
                {
                    case Column.StorageType.Date:
                        // Each storage type gets a sample value of its own type so type-specific
                        // specifiers are tried. Negative samples also try the negative section of
                        // ";" formats.
                        objTest = DateTime.Now.Date;
                        break;
                    case Column.StorageType.Time:
                        objTest = DateTime.MinValue + DateTime.Now.TimeOfDay;
                        break;
                    case Column.StorageType.DateTime:
                        objTest = DateTime.Now;
                        break;
                    case Column.StorageType.Currency:
                        objTest = -12345.8765m;
                        break;
                    case Column.StorageType.Percent:
                        objTest = -0.8765m;
                        break;
                    case Column.StorageType.Number:
                        objTest = -12345;
                        break;
                    case Column.StorageType.Decimal:
                        objTest = -12345.8765m;
                        break;
                    case Column.StorageType.Boolean:
                        // Boolean formats are tried on a string sample, so "Yes;No" passes because
                        // string ignores format specifiers, not because it is checked as a boolean
                        // format.
                        objTest = "Y;N";
                        break;
                    case Column.StorageType.Text:
                    default:
                        objTest = "Test string";
                        break;
                }
                
                // A FormatException from a bad format is caught below and reported as false.
                string strTest = string.Format("{0:" + strFormat + "}", objTest);
                return !string.IsNullOrEmpty(strTest);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the data in the correct format for editing
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="objInput">The value to format</param>
        /// <returns>Formatted text for editing</returns>
        public static string FormatValueForEdit(this Column colSource, object objInput)
        {
            // Unlike display, null edits as "" and NullText is never used.
            if (objInput == null) return string.Empty;
            
            string strFormat = string.Empty;
            switch (colSource.ColumnType)
            {
                case Column.StorageType.Date:
                    // Edit patterns follow the current culture so the text parses back through
                    // TryParseValue with the same culture.
                    strFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                    break;
                case Column.StorageType.Time:
                    strFormat = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                    break;
                case Column.StorageType.DateTime:
                    strFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + 
                               " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                    break;
                case Column.StorageType.Currency:
                case Column.StorageType.Percent:
                case Column.StorageType.Number:
                case Column.StorageType.Decimal:
                    // "G" keeps full precision with no group separators, so 1234.5 edits as
                    // "1234.5".
                    strFormat = "G";
                    break;
                case Column.StorageType.Boolean:
                    // Special handling for boolean formats
                    if (objInput is bool)
                    {
                        // The same "true;false" or "x;true;false" layout as display, so the text
                        // shown can be parsed back by TryParseBooleanFormat.
                        string[] strParts = colSource.Format.Split(';');
                        if (strParts.Length > 1)
                        {
                            int iTrueIndex = strParts.Length > 2 ? 1 : 0;
                            int iFalseIndex = strParts.Length > 2 ? 2 : 1;
                            return (bool)objInput ? strParts[iTrueIndex] : strParts[iFalseIndex];
                        }
                    }
                    break;
                case Column.StorageType.Text:
                default:
                    break;
            }
            
            if (strFormat.Length > 0)
            {
                return string.Format("{0:" + strFormat + "}", objInput);
            }
            
            return objInput.ToString();
        }

        /// <summary>
        /// Generates a random value for this column (used for testing)
        /// </summary>
        /// <param name="colSource">Column source</param>
        /// <param name="rndGenerator">Random number generator</param>
        /// <returns>Random value appropriate for the column type</returns>
        public static object RandomValue(this Column colSource, Random rndGenerator)
        {
            switch (colSource.ColumnType)
            {
                case Column.StorageType.Time:
                    DateTime dtTime = DateTime.MinValue;
                    // Ticks in one day: 24*60*60*1000*10000 = 864,000,000,000, so the result falls
                    // within a single day after DateTime.MinValue.
                    return dtTime.Add(new TimeSpan((long)(rndGenerator.NextDouble() * 24 * 60 * 60 * 1000 * 10000)));
                    
                case Column.StorageType.Date:
                    // A whole number of days times ticks per day gives midnight, from year 1 up to
                    // about 20 years past the current year.
                    return new DateTime((24L * 60 * 60 * 1000 * 10000) * 
                                        (long)(rndGenerator.NextDouble() * (DateTime.Now.Year + 20) * 365d));
                                              
                case Column.StorageType.DateTime:
                    // The added tick count is about 200 years of 365 days (6,307,200,000,000,000
                    // ticks), so values run from year 1 to about 200 years ahead.
                    return new DateTime((long)(rndGenerator.NextDouble() * 
                                             (DateTime.Now.Ticks + 6307200000000000L)));
                                             
                case Column.StorageType.Number:
                    // The upper bound of Random.Next is exclusive, so int.MaxValue itself is never
                    // produced. The value is an int, not a long.
                    return rndGenerator.Next(int.MinValue, int.MaxValue);
                    
                case Column.StorageType.Decimal:
                    double dblMaxValue = 5000000;
                    // Values fall in -2,500,000 up to 2,500,000.
                    return (decimal)(rndGenerator.NextDouble() * dblMaxValue - (dblMaxValue / 2));
                    
                case Column.StorageType.Currency:
                    return (decimal)(rndGenerator.NextDouble() * 1000000 - 500000);
                    
                case Column.StorageType.Percent:
                    // Percent samples fall in -1 up to 1, so 0.25 stands for 25%.
                    return (decimal)((rndGenerator.NextDouble() * 2) - 1);
                    
                case Column.StorageType.Boolean:
                    // NextDouble is in [0, 1), so true and false each have a chance of one half.
                    return rndGenerator.NextDouble() >= 0.5;
                    
                case Column.StorageType.Text:
                default:
                    return string.Format("Random Value {0}", rndGenerator.Next(int.MaxValue));
            }
        }

        // Helper method to parse boolean values based on format string
        private static bool TryParseBooleanFormat(string strInput, string strFormat, out bool bRet)
        {
            // Format is split with no null check, so Boolean columns need a non-null Format.
            string[] strParts = strFormat.Split(';');
            bRet = false;
            
            if (strParts.Length > 1)
            {
                // The same part layout as formatting: two parts are true;false, three or more use
                // parts 1 and 2.
                int iTrueIndex = strParts.Length > 2 ? 1 : 0;
                int iFalseIndex = strParts.Length > 2 ? 2 : 1;
                
                // Trim input for comparison
                strInput = strInput.Trim();
                
                // Matching ignores case, so "YES" matches "Yes". If both parts are the same, true
                // wins.
                if (string.Compare(strParts[iTrueIndex], strInput, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bRet = true;
                    return true;
                }
                else if (string.Compare(strParts[iFalseIndex], strInput, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bRet = false;
                    return true;
                }
            }
            
            return false;
        }
    }
}
