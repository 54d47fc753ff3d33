/*
 * Declares a factory method for unit types that have parameterless constructors.
 */
namespace WelmeLio.Core.UnitOfMeasure
{
    public interface IUnitFactory<TValue, TUnit>
        where TUnit : IUnit<TValue>
    {
        T Create<T>() where T : TUnit, new();
    }
}
