using System;

namespace WelmeLio.Core.Text.SupportModel.Extra
{
    /// <summary>
    /// Tools for dealing with a mix of variant number types
    /// </summary>
    public class Numbers
    {
        /// <summary>
        /// If the value is a string it will be converted to a decimal.  
        /// The logic is that our data binder uses strings to represent variant numbers.  
        /// But they will be converted to a number type if possible
        /// </summary>
        /// <param name="s">input value that will either be returned unchanged or as a decimal</param>
        /// <param name="cultureInfo">The cultureInfo is needed for parsing the string</param>
        /// <returns>an object</returns>
        private static object ConvertIfString(object s, System.Globalization.CultureInfo cultureInfo)
        {
            // Strings and chars become decimal, parsed with the given culture. Unparsable text
            // throws FormatException; other types pass through unchanged.
            if (s is string)
            {
                return decimal.Parse(s.ToString(), cultureInfo);
            }
            if (s is char)
            {
                return decimal.Parse(s.ToString(), cultureInfo);
            }

            return s;
        }

        /// <summary>
        /// Max returns the largest of pair of variant numbers (using the CurrentCulture)
        /// </summary>
        /// <param name="a">number</param>
        /// <param name="b">number</param>
        /// <returns>largest as an object</returns>
        public static object Max(object a, object b)
        {
            // Any string operands are parsed with CurrentCulture.
            return Max(a, b, System.Globalization.CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Max returns the largest of pair of variant numbers using the supplied Culture
        /// </summary>
        /// <param name="a">number</param>
        /// <param name="b">number</param>
        /// <param name="cultureInfo">culture information allows use of different separators for numbers</param>
        /// <returns>largest as an object</returns>
        public static object Max(object a, object b, System.Globalization.CultureInfo cultureInfo)
        {
            // A null operand gives null rather than the other value.
            if (a == null || b == null)
            {
                return null;
            }

            a = ConvertIfString(a, cultureInfo);
            b = ConvertIfString(b, cultureInfo);

            if (a == null && b == null)
            {
                return null;
            }
            if (a == null)
            {
                return b;
            }
            if (b == null)
            {
                return a;
            }

            TypeCode c1 = System.Type.GetTypeCode(a.GetType());
            TypeCode c2 = System.Type.GetTypeCode(b.GetType());

            #region ugly switch logic...

            // If a is integral and b is float, double or decimal, the operands are swapped so the
            // result takes the fractional type. For example, Max(3, 2.5) runs as Max(2.5, 3) and
            // returns 3.0 as a double.
            if (c1 >= TypeCode.SByte && c1 <= TypeCode.UInt64 && c2 >= TypeCode.Single && c2 <= TypeCode.Decimal)
            {
                return Max(b, a, cultureInfo);
            }

            // The result has a's type, with b converted to it. Convert throws OverflowException
            // when b does not fit, e.g. an int a with a long b above int.MaxValue.
            switch (c1)
            {
                case TypeCode.Byte:
                    return Math.Max((byte)a, Convert.ToByte(b));
                case TypeCode.SByte:
                    return Math.Max((sbyte)a, Convert.ToSByte(b));
                case TypeCode.Int16:
                    return Math.Max((short)a, Convert.ToInt16(b));
                case TypeCode.UInt16:
                    return Math.Max((ushort)a, Convert.ToUInt16(b));
                case TypeCode.Int32:
                    return Math.Max((int)a, Convert.ToInt32(b));
                case TypeCode.UInt32:
                    return Math.Max((uint)a, Convert.ToUInt32(b));
                case TypeCode.Int64:
                    return Math.Max((long)a, Convert.ToInt64(b));
                case TypeCode.UInt64:
                    return Math.Max((ulong)a, Convert.ToUInt64(b));
                case TypeCode.Single:
                    return Math.Max((float)a, Convert.ToSingle(b));
                case TypeCode.Double:
                    return Math.Max((double)a, Convert.ToDouble(b));
                case TypeCode.Decimal:
                    return Math.Max((decimal)a, Convert.ToDecimal(b));
                // Any other type code, such as Boolean or DateTime, throws.
                default:
                    throw new InvalidOperationException(string.Format("Max not implemented for parameters of {0} and {1}", c1, c2));
            }
            #endregion
        }

        /// <summary>
        /// returns the smaller of two using current culture by default
        /// </summary>
        /// <param name="a">number</param>
        /// <param name="b">number</param>
        /// <returns>the smallest of the two numbers as an object</returns>
        public static object Min(object a, object b)
        {
            return Min(a, b, System.Globalization.CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// returns the smaller of two using supplied culture
        /// </summary>
        /// <param name="a">number</param>
        /// <param name="b">number</param>
        /// <param name="cultureInfo">The Culture</param>
        /// <returns>the smallest of the two numbers as an object</returns>
        public static object Min(object a, object b, System.Globalization.CultureInfo cultureInfo)
        {
            if (a == null || b == null)
            {
                return null;
            }

            a = ConvertIfString(a, cultureInfo);

            b = ConvertIfString(b, cultureInfo);

            if (a == null && b == null)
            {
                return null;
            }
            if (a == null)
            {
                return b;
            }
            if (b == null)
            {
                return a;
            }

            TypeCode c1 = System.Type.GetTypeCode(a.GetType());
            TypeCode c2 = System.Type.GetTypeCode(b.GetType());

            #region ugly switch logic...

            // Same swap as in Max, so Min(3, 2.5) returns 2.5 as a double.
            if (c1 >= TypeCode.SByte && c1 <= TypeCode.UInt64 && c2 >= TypeCode.Single && c2 <= TypeCode.Decimal)
            {
                return Min(b, a, cultureInfo);
            }

            // The result has a's type, with b converted to it, as in Max.
            switch (c1)
            {
                case TypeCode.Byte:
                    return Math.Min((byte)a, Convert.ToByte(b));
                case TypeCode.SByte:
                    return Math.Min((sbyte)a, Convert.ToSByte(b));
                case TypeCode.Int16:
                    return Math.Min((short)a, Convert.ToInt16(b));
                case TypeCode.UInt16:
                    return Math.Min((ushort)a, Convert.ToUInt16(b));
                case TypeCode.Int32:
                    return Math.Min((int)a, Convert.ToInt32(b));
                case TypeCode.UInt32:
                    return Math.Min((uint)a, Convert.ToUInt32(b));
                case TypeCode.Int64:
                    return Math.Min((long)a, Convert.ToInt64(b));
                case TypeCode.UInt64:
                    return Math.Min((ulong)a, Convert.ToUInt64(b));
                case TypeCode.Single:
                    return Math.Min((float)a, Convert.ToSingle(b));
                case TypeCode.Double:
                    return Math.Min((double)a, Convert.ToDouble(b));
                case TypeCode.Decimal:
                    return Math.Min((decimal)a, Convert.ToDecimal(b));
                default:
                    throw new InvalidOperationException(string.Format("Max not implemented for parameters of {0} and {1}", c1, c2));
            }
            #endregion
        }
    }
}
