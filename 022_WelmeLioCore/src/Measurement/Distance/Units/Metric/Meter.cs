/*
 * Describes the meter, the metric unit whose factors are 1, and builds Length values tagged with
 * it.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Metric
{
    public class Meter : IDistanceUnit
    {
        public Schema Schema { get { return Schema.Metric; } }

        /// <summary>
        /// The other metric units give their count per meter, so the meter itself is 1.
        /// </summary>
        public double BaseFactor { get { return 1; } }

        public double SchemaFactor { get { return BaseFactor; } }

        public string Name { get { return "Meter"; } }

        public string Symbol { get { return "m"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Meter>(this, dblValue); }

        public override string ToString() { return Symbol; }
    }
}
