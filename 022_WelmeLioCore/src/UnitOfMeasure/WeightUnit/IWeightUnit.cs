/*
 * Marks units of weight whose values are doubles; it adds no members.
 */
namespace WelmeLio.Core.UnitOfMeasure.WeightUnit
{
    public interface IWeightUnit : IUnit<double>
    {
    }
}
