/*
 * Weight-unit factory for double values that adds nothing to UnitFactoryBase.
 */
namespace WelmeLio.Core.UnitOfMeasure.WeightUnit
{
    public class WeightUnitFactory : UnitFactoryBase<double, IWeightUnit>
    {
    }
}
