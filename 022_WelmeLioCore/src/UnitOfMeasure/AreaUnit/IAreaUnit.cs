/*
 * Marks units of area whose values are doubles; it adds no members.
 */
namespace WelmeLio.Core.UnitOfMeasure.AreaUnit
{
    public interface IAreaUnit : IUnit<double>
    {
    }
}
