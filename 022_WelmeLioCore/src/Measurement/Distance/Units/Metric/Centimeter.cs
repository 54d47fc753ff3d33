/*
 * Describes the centimeter as a metric distance unit and builds Length values tagged with it.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Metric
{
    public class Centimeter : IDistanceUnit
    {
        public Schema Schema { get { return Schema.Metric; } }

        /// <summary>
        /// Centimeters per meter; metric units count against the meter, so SchemaFactor reuses this
        /// value.
        /// </summary>
        public double BaseFactor { get { return 100; } }

        public double SchemaFactor { get { return BaseFactor; } }

        public string Name { get { return "Centimeter"; } }

        public string Symbol { get { return "cm"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Centimeter>(this, dblValue); }


        public override string ToString() { return Symbol; }
    }
}
