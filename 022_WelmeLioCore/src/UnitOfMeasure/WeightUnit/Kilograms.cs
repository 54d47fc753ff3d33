namespace WelmeLio.Core.UnitOfMeasure.WeightUnit
{
    public class Kilograms : DoubleUnitBase, IWeightUnit
    {
        protected override double BaseUnitRatio
        {
            get
            {
                // Kilograms is the base unit, so its ratio is 1.
                return 1.00;
            }
        }
    }
}
