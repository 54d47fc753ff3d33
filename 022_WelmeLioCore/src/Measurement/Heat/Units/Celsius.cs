/*
 * Describes Celsius as a temperature unit and builds Temperature values tagged with it.
 */
using WelmeLio.Core.Measurement.Heat.Interface;

namespace WelmeLio.Core.Measurement.Heat.Units
{
    public class Celsius : IHeatUnit
    {
        /// <summary>
        /// Zero offset and unit factor; the Fahrenheit and Kelvin values fit conversions made from
        /// Celsius.
        /// </summary>
        public double Offset { get { return 0; } }

        public double Factor { get { return 1; } }

        public string Name { get { return "Celsius"; } }

        public string Symbol { get { return "c"; } }

        public ITemperature MakeTemperature(double dblValue)
        { return new Temperature<Celsius>(this, dblValue); }
    }
}
