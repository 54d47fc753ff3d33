/*
 * Abstract IUnit base that leaves both conversions to its subclasses and adds nothing.
 */
namespace WelmeLio.Core.UnitOfMeasure
{
    public abstract class UnitBase<T> : IUnit<T>
    {
        protected UnitBase()
        { }

        public abstract T ConverToBase(T unitValue);

        public abstract T ConvertToUnit(T baseValue);
    }
}
