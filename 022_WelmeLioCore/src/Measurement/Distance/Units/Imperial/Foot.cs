/*
 * Describes the imperial foot as a distance unit and builds Length values tagged with it.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Imperial
{
    public class Foot : IDistanceUnit
    {
        public Schema Schema { get { return Schema.Imperial; } }

        /// <summary>
        /// Three feet per yard, times Yard.CrossFactor; a change to Yard.CrossFactor moves every
        /// imperial factor shown here together.
        /// </summary>
        public double BaseFactor { get { return SchemaFactor * Yard.CrossFactor; } }

        public double SchemaFactor { get { return 3; } }

        public string Name { get { return "Foot"; } }

        public string Symbol { get { return "ft"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Foot>(this, dblValue); }

        public override string ToString() { return Symbol; }
    }
}
