/*
 * Binds the generic unit factory to double-valued duration units, reusing one instance per unit
 * type.
 */
namespace WelmeLio.Core.UnitOfMeasure.DurationUnit
{
    public class DurationUnitFactory : UnitFactoryBase<double, IDurationUnit>
    {
    }
}
