/*
 * Declares days as a duration unit with ratio 1/24 (about 0.0417), since one hour is a
 * twenty-fourth of a day.
 */
namespace WelmeLio.Core.UnitOfMeasure.DurationUnit
{
    public class Days : DoubleUnitBase, IDurationUnit
    {
        protected override double BaseUnitRatio
        {
            get
            {
                return 1 / 24.00;
            }
        }
    }
}
