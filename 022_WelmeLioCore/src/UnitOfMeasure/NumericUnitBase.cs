/*
 * Abstract base for struct-valued units, where each subclass supplies its ratio to a shared
 * reference unit.
 */
namespace WelmeLio.Core.UnitOfMeasure
{
    public abstract class NumericUnitBase<T> : UnitBase<T> where T : struct
    {
        protected NumericUnitBase()
        { }

        protected abstract double BaseUnitRatio { get; }
    }    

}
