/*
 * Declares seconds as a duration unit with ratio 3600, which is 60 seconds times 60 minutes in one
 * hour.
 */
namespace WelmeLio.Core.UnitOfMeasure.DurationUnit
{
    public class Seconds : DoubleUnitBase, IDurationUnit
    { 
        protected override double BaseUnitRatio
        {
            get
            {
                return 3600.00;
            }
        }
    }    
}
