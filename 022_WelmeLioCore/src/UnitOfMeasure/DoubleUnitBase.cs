namespace WelmeLio.Core.UnitOfMeasure
{
    /// <summary>
    /// A unit whose BaseUnitRatio is the number of these units in one base unit.
    /// </summary>
    public abstract class DoubleUnitBase : NumericUnitBase<double>
    {
        public override double ConverToBase(double unitValue)
        {
            return unitValue / BaseUnitRatio;
        }

        public override double ConvertToUnit(double baseValue)
        {
            return baseValue * BaseUnitRatio;
        }
    }
}
