/*
 * Declares hours as a duration unit with ratio 1, the reference that the minute, second and day
 * ratios scale from.
 */
namespace WelmeLio.Core.UnitOfMeasure.DurationUnit
{
    public class Hours : DoubleUnitBase, IDurationUnit
    {
        protected override double BaseUnitRatio
        {
            get
            {
                return 1.00;
            }
        }
    }
}
