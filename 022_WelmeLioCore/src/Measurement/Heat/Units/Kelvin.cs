/*
 * Describes Kelvin as a temperature unit and builds Temperature values tagged with it.
 */
using WelmeLio.Core.Measurement.Heat.Interface;

namespace WelmeLio.Core.Measurement.Heat.Units
{
    public class Kelvin : IHeatUnit
    {
        /// <summary>
        /// With Factor 1 this fits K = C + 273.15, so 0 °C corresponds to 273.15 K.
        /// </summary>
        public double Offset { get { return 273.15; } }

        public double Factor { get { return 1; } }

        public string Name { get { return "Kelvin"; } }

        public string Symbol { get { return "k"; } }

        public ITemperature MakeTemperature(double dblValue)
        { return new Temperature<Kelvin>(this, dblValue); }
    }
}
