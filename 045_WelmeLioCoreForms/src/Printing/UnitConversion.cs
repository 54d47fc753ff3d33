using System;

namespace WelmeLio.Core.Forms.Printing {
    public static class UnitConversion {
        // Conversion factors
        private const double c_decInchPerCentimeter = 0.39375;


        /// <summary>
        /// Convert from inches to centimeters.
        /// </summary>
        /// <returns>Result.</returns>
        public static double InchesToCentimeters(double decInches) {
            // Example: 1 inch gives 1 / 0.39375, about 2.54 cm.
            return decInches / c_decInchPerCentimeter;
        }


        /// <summary>
        /// Convert from Centimeters to inches.
        /// </summary>
        /// <returns>Result.</returns>
        public static double CentimetersToInches(double decCentimeters) {
            return decCentimeters * c_decInchPerCentimeter;
        }


        /// <summary>
        /// Convert from celsius to fahrenheit.
        /// </summary>
        /// <returns>Result.</returns>
        public static double CelsiusToFahrenheit(double decCelsius) {
            // Example: 100 gives 212.
            return (decCelsius * 1.8) + 32;
        }


        /// <summary>
        /// Converts from fahrenheit to celsius.
        /// </summary>
        /// <returns>Result.</returns>
        public static double FahrenheitToCelsius(double decFahrenheit) {
            // Example: 212 gives 100.
            return (decFahrenheit - 32) * 5 / 9;
        }


        /// <summary>
        /// Matches the signature of every conversion above, so any of them can be passed as a
        /// method group.
        /// </summary>
        public delegate double UnitConversionDelegate(double decFrom);
    }
}
