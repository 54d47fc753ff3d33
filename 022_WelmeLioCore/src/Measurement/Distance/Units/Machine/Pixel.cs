/*
 * Treats a screen pixel as an imperial distance unit whose size depends on a shared DPI setting.
 */
using WelmeLio.Core.Measurement.Distance.Interface;

namespace WelmeLio.Core.Measurement.Distance.Units.Machine
{
    public class Pixel : IDistanceUnit
    {
        /// <summary>
        /// Static and mutable, so a change affects the factors of every Pixel read afterwards.
        /// </summary>
        public static double DPI = 96;

        public Schema Schema { get { return Schema.Imperial; } }

        public double BaseFactor { get { return SchemaFactor * Imperial.Yard.CrossFactor; } }

        /// <summary>
        /// 36 inches per yard times dots per inch: 3456 px per yard at the default 96.
        /// </summary>
        public double SchemaFactor { get { return 36 * DPI; } }

        public string Name { get { return "Pixel"; } }

        public string Symbol { get { return "px"; } }

        public ILength MakeLength(double dblValue)
        { return new Length<Pixel>(this, dblValue); }

        public override string ToString() { return Symbol; }
    }
}
