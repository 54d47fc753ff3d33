/*
 * Base for measurements held as a double base value, where equality allows a difference of up to
 * Measure.Tolerance instead of requiring an exact match.
 */
using System;

namespace WelmeLio.Core.UnitOfMeasure
{
    public abstract class DoubleTypeMeasurementBase<TUnit> : MeasurementBase<double, TUnit> 
        where TUnit : IUnit<double>
    {
        public DoubleTypeMeasurementBase(TUnit unit, double unitValue)
            : base(unit, unitValue)
        {
        }

        public DoubleTypeMeasurementBase(double baseValue)
            : base(baseValue)
        {
        }

        protected DoubleTypeMeasurementBase()
        {
        }

        public override bool Equals(object obj)
        {
            if (obj == null) 
                return false;

            // The runtime types must match exactly, so two different measurement subclasses are
            // never equal, even with the same base value.
            if (this.GetType() != obj.GetType())
                return false;

            var measureObj = (DoubleTypeMeasurementBase<TUnit>)obj;

            // For example, base values 1.0 and 1.0 plus half of Tolerance compare equal.
            return Math.Abs(this.BaseValue - measureObj.BaseValue) <= Measure.Tolerance;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
