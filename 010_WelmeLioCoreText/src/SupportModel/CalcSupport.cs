using System;

namespace WelmeLio.Core.Text.SupportModel
{
    /// <summary>
    /// Provides Math functions
    /// </summary>
    public class CalcSupport
    {
        #region trigonometric

        /// <summary>
        /// Returns the angle whose cosine is the specified number
        /// </summary>
        /// <param name="value">cosine value</param>
        /// <returns>arc cos value (in radians)</returns>
        public double Acos(double value)
        {
            // Inputs outside -1 to 1 give NaN rather than an exception.
            return Math.Acos(value);
        }

        /// <summary>
        /// Returns the angle whose sine is the specified number.
        /// </summary>
        /// <param name="value">sine value</param>
        /// <returns>arc sin value (in radians)</returns>
        public double Asin(double value)
        {
            // As with Acos, inputs outside -1 to 1 give NaN.
            return Math.Asin(value);
        }

        /// <summary>
        /// Returns the angle whose tangent is the specified number
        /// </summary>
        /// <param name="value">tangent value</param>
        /// <returns>arc tan value (in radians)</returns>
        public double Atan(double value)
        {
            return Math.Atan(value);
        }

        /// <summary>
        /// Returns the angle whose tangent is the quotient of two specified numbers.
        /// </summary>
        /// <param name="y">Y value</param>
        /// <param name="x">X value</param>
        /// <returns>arc tan (in radians)</returns>
        public double Atan2(double y, double x)
        {
            // y comes first. The result lies in -pi to pi and keeps the quadrant, e.g. Atan2(1,
            // -1) is 3pi/4.
            return Math.Atan2(y, x);
        }

        /// <summary>
        /// Returns the cosine of the specified angle
        /// </summary>
        /// <param name="value">angle</param>
        /// <returns>cosine</returns>
        public double Cos(double value)
        {
            return Math.Cos(value);
        }

        /// <summary>
        /// Returns e raised to the specified power
        /// </summary>
        /// <param name="value">exponent</param>
        /// <returns>e raised to exponent</returns>
        public double Exp(double value)
        {
            return Math.Exp(value);
        }

        /// <summary>
        /// Returns the natural (base e) logarithm of a specified number
        /// </summary>
        /// <param name="value"> value</param>
        /// <returns>the natural (base e) logarithm</returns>
        public double Ln(double value)
        {
            // Named Ln because Log takes an explicit base. An input of 0 gives negative infinity
            // and negative inputs give NaN.
            return Math.Log(value);
        }

        /// <summary>
        /// Returns the logarithm of a specified number in a specified base
        /// </summary>
        /// <param name="value"> value</param>
        /// <param name="newBase"> base</param> 
        /// <returns>the logarithm</returns>
        public double Log(double value, double newBase)
        {
            // Example: Log(8, 2) is 3.
            return Math.Log(value, newBase);
        }

        /// <summary>
        /// Returns the base 10 logarithm of a specified number.
        /// </summary>
        /// <param name="value"> number</param>
        /// <returns>the base 10 logarithm</returns>
        public double Log10(double value)
        {
            return Math.Log10(value);
        }

        /// <summary>
        /// Returns a specified number raised to the specified power
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="power">power</param>
        /// <returns>the number to the power</returns>
        public double Pow(double value, double power)
        {
            return Math.Pow(value, power);
        }

        /// <summary>
        /// Returns a value indicating the sign of a number
        /// </summary>
        /// <param name="value"> value</param>
        public int Sign(double value)
        {
            // Returns -1, 0 or 1. NaN input throws ArithmeticException.
            return Math.Sign(value);
        }

        /// <summary>
        /// Returns the sine of the specified angle.
        /// </summary>
        /// <param name="value">angle</param>
        /// <returns>the sine</returns>
        public double Sin(double value)
        {
            return Math.Sin(value);
        }

        /// <summary>
        /// Returns the square root of a specified number
        /// </summary>
        /// <param name="value">number</param>
        /// <returns>the square root</returns>
        public double Sqrt(double value)
        {
            // Negative input gives NaN.
            return Math.Sqrt(value);
        }

        /// <summary>
        /// Returns the tangent of the specified angle
        /// </summary>
        /// <param name="value">angle</param>
        /// <returns>the tangent</returns>
        public double Tan(double value)
        {
            return Math.Tan(value);
        }

        /// <summary>
        /// Truncates the decimal part of that number
        /// </summary>
        public double Truncate(double value)
        {
            // Rounds toward zero, e.g. -2.7 gives -2.
            return Math.Truncate(value);
        }


        /// <summary>
        /// Returns the remainder resulting from the division of a specified number by another specified number
        /// </summary>
        /// <param name="dividend">dividend</param>
        /// <param name="divisor">divisor</param>
        /// <returns>the remainder</returns>
        public double IeeeRemainder(double dividend, double divisor)
        {
            // Differs from %, because the quotient is rounded to nearest: IeeeRemainder(5, 3) is
            // -1, while 5 % 3 is 2.
            return Math.IEEERemainder(dividend, divisor);
        }
        #endregion
        #region MinMax functions

        /// <summary>
        /// Return the maximum of 2 values
        /// </summary>
        /// <param name="left">first value</param>
        /// <param name="right">second value</param>
        /// <returns>the maximum as an object</returns>
        public object Max(object left, object right)
        {
            // String operands are parsed with the current culture. With mixed integral and
            // fractional operands the result takes the fractional type; see Numbers.Max.
            return Extra.Numbers.Max(left, right);
        }

        /// <summary>
        /// Return the minimum of 2 values
        /// </summary>
        /// <param name="left">first value</param>
        /// <param name="right">second value</param>
        /// <returns>the minimum as an object</returns>
        public object Min(object left, object right)
        {
            return Extra.Numbers.Min(left, right);
        }
        #endregion
        #region IEEE 754 HELPERS

        /// <summary>
        /// Returns true if the template value is a NaN double
        /// </summary>
        /// <param name="value">A double value</param>
        /// <returns>true if the template is a NaN double</returns>
        public bool IsNan(object value)
        {
            // Only a boxed float or double can count as NaN. Integers, decimals, strings and null
            // give false.
            if (!TryToDouble(value, out double dValue)) return false;

            return double.IsNaN(dValue);
        }

        /// <summary>
        /// Returns true if the template value is an infinite double
        /// </summary>
        /// <param name="value">A double value</param>
        /// <returns>true if the template is an infinite double</returns>
        public bool IsInfinite(object value)
        {
            if (!TryToDouble(value, out double dvalue)) return false;

            return double.IsInfinity(dvalue);
        }

        #region Private helper methods

        /// <summary>
        /// Accepts only the Single and Double type codes. Anything else returns false with number
        /// left at 0.
        /// </summary>
        private static bool TryToDouble(object value, out double number)
        {
            number = 0;

            if (value == null) return false;

            TypeCode code = Type.GetTypeCode(value.GetType());

            switch (code)
            {
                case TypeCode.Single:
                case TypeCode.Double:

                    number = Convert.ToDouble(value);

                    return true;

                default:

                    return false;
            }
        }
        #endregion
        #endregion
    }
}
