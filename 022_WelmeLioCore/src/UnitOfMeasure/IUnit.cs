namespace WelmeLio.Core.UnitOfMeasure
{
    /// <summary>
    /// A unit that converts its values to and from the base unit of its measure.
    /// </summary>
    public interface IUnit<T>
    {
        T ConverToBase(T unitValue);

        T ConvertToUnit(T baseValue);
    }
}
