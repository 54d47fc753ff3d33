/*
 * Declares minutes as a duration unit with ratio 60, the number of minutes in one hour.
 */
namespace WelmeLio.Core.UnitOfMeasure.DurationUnit
{
    public class Minutes : DoubleUnitBase, IDurationUnit
    {
        protected override double BaseUnitRatio
        {
            get
            {
                return 60.00;
            }
        }
    }
}
