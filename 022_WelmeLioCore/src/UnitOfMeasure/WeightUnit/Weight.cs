/*
 * Weight measurement that reports Kilograms as its base unit, gets its units from
 * WeightUnitFactory, and adds or subtracts through base values.
 */
namespace WelmeLio.Core.UnitOfMeasure.WeightUnit
{
    /// <summary>
    /// Represents a Weight measurement
    /// </summary>
    public class Weight : DoubleTypeMeasurementBase<IWeightUnit>
    {
        public Weight(IWeightUnit unit, double unitValue)
            : base(unit, unitValue)
        {
        }

        public Weight(double baseValue)
            : base(baseValue)
        {
        }

        public override System.Type BaseUnit
        {
            get { return typeof(Kilograms); }
        }

        protected override IUnitFactory<double, IWeightUnit> BuildUnitFactory()
        {
            return new WeightUnitFactory();
        }

        public static Weight operator +(Weight w1, Weight w2)
        {
            // The sum uses base values, so the unit each operand was created with has no effect on
            // the result; for example, base 2.0 plus base 0.5 gives Weight(2.5).
            return new Weight(w1.BaseValue + w2.BaseValue);
        }

        public static Weight operator -(Weight w1, Weight w2)
        {
            return new Weight(w1.BaseValue - w2.BaseValue);
        }
    }
}
