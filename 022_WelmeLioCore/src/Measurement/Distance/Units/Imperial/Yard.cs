/*
 * Describes the yard as an imperial distance unit: BaseFactor is the CrossFactor constant,
 * SchemaFactor is 1.0, and MakeLength wraps a value in a yard-typed Length.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Imperial
{
    public class Yard : IDistanceUnit
    {
        public const double CrossFactor = 1.0936132983377078;

        public Schema Schema => Schema.Imperial;

        public double BaseFactor => CrossFactor;
        public double SchemaFactor => 1.0;

        public string Name => "Yard";
        public string Symbol => "yd";

        public ILength MakeLength(double dblValue)
        {
            return new Length<Yard>(this, dblValue);
        }

        public override string ToString()
        {
            return Symbol;
        }
    }
}
