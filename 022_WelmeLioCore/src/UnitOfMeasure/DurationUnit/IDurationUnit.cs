/*
 * Marks units of duration whose values are doubles; it adds no members.
 */
namespace WelmeLio.Core.UnitOfMeasure.DurationUnit
{
    public interface IDurationUnit : IUnit<double>
    {
    }
}
