using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Imperial
{
    /// <summary>
    /// Describes the imperial inch as a distance unit and builds Length values tagged with it.
    /// </summary>
    public class Inch : IDistanceUnit
    {
        public Schema Schema { get { return Schema.Imperial; } }

        public double BaseFactor { get { return SchemaFactor * Yard.CrossFactor; } }

        /// <summary>
        /// Inches per yard, 3 × 12; BaseFactor multiplies it by Yard.CrossFactor like the other
        /// imperial units.
        /// </summary>
        public double SchemaFactor { get { return 36; } }

        public string Name { get { return "Inch"; } }

        public string Symbol { get { return "in"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Inch>(this, dblValue); }

        public override string ToString() { return Symbol; }
    }
}
