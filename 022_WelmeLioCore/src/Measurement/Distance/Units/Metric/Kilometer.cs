/*
 * Describes the kilometer as a metric distance unit and builds Length values tagged with it.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Metric
{
    public class Kilometer : IDistanceUnit
    {
        public Schema Schema { get { return Schema.Metric; } }

        /// <summary>
        /// Kilometers per meter, 1/1000; SchemaFactor returns the same number, as for the other
        /// metric units.
        /// </summary>
        public double BaseFactor { get { return 0.001; } }

        public double SchemaFactor { get { return BaseFactor; } }

        public string Name { get { return "kilometer"; } }

        public string Symbol { get { return "km"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Kilometer>(this, dblValue); }

        public override string ToString() { return Symbol; }
    }
}
