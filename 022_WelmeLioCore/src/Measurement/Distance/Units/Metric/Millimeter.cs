/*
 * Describes the millimeter as a metric distance unit and builds Length values tagged with it.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Metric
{
    public class Millimeter : IDistanceUnit
    {
        public Schema Schema { get { return Schema.Metric; } }

        /// <summary>
        /// Millimeters per meter; SchemaFactor returns the same number, as for the other metric
        /// units.
        /// </summary>
        public double BaseFactor { get { return 1000; } }

        public double SchemaFactor { get { return BaseFactor; } }

        public string Name { get { return "Millimeter"; } }

        public string Symbol { get { return "mm"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Millimeter>(this, dblValue); }

        public override string ToString() { return Symbol; }
    }
}
