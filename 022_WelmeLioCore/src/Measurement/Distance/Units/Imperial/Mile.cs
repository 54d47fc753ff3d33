/*
 * Describes the mile as an imperial distance unit and builds Length values tagged with it.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Imperial
{
    public class Mile : IDistanceUnit
    {
        public Schema Schema { get { return Schema.Imperial; } }

        public double BaseFactor { get { return SchemaFactor * Yard.CrossFactor; } }

        /// <summary>
        /// One yard is 1/1760 mile; writing 1760.0 keeps this out of integer division, which would
        /// give 0.
        /// </summary>
        public double SchemaFactor { get { return 1 / 1760.0; } }

        public string Name { get { return "Mile"; } }

        public string Symbol { get { return "ml"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Mile>(this, dblValue); }

        public override string ToString() { return Symbol; }
    }
}
