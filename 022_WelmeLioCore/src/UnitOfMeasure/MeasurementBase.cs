using System;

namespace WelmeLio.Core.UnitOfMeasure
{
    /// <summary>
    /// A measured amount, held as its value in the base unit of the measure.
    /// </summary>
    public abstract class MeasurementBase<TValue, TUnit>
        where TUnit : IUnit<TValue>
    {
        private TValue _baseValue;

        protected MeasurementBase(TUnit unit, TValue unitValue)
        {
            _baseValue = unit.ConverToBase(unitValue);
        }

        protected MeasurementBase(TValue baseValue)
        {
            _baseValue = baseValue;
        }

        protected MeasurementBase()
        {
        }

        public TValue BaseValue
        {
            get { return _baseValue; }
        }

        /// <summary>
        /// The unit type that base values are held in.
        /// </summary>
        public abstract Type BaseUnit { get; }

        protected abstract IUnitFactory<TValue, TUnit> BuildUnitFactory();
    }
}
