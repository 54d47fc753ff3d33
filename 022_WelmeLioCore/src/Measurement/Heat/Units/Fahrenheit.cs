/*
 * Describes Fahrenheit as a temperature unit and builds Temperature values tagged with it.
 */
using WelmeLio.Core.Measurement.Heat.Interface;

namespace WelmeLio.Core.Measurement.Heat.Units
{
    public class Fahrenheit : IHeatUnit
    {
        /// <summary>
        /// With Factor 9/5 this fits F = C × 9/5 + 32: 100 °C gives 180 + 32 = 212 °F.
        /// </summary>
        public double Offset { get { return 32; } }

        public double Factor { get { return 9 / 5.0; } }

        public string Name { get { return "Fahrenheit"; } }

        public string Symbol { get { return "f"; } }

        public ITemperature MakeTemperature(double dblValue)
        { return new Temperature<Fahrenheit>(this, dblValue); }
    }
}
