/*
 * Int64 conversions between a unit and the base unit. Dividing by BaseUnitRatio reaches the base,
 * multiplying reaches the unit, and the result is rounded to the nearest Int64.
 */
using System;

namespace WelmeLio.Core.UnitOfMeasure
{
	//-----------------------------------------------------------------
	//-----------------------------------------------------------------
	public abstract class Int64UnitBase : NumericUnitBase<Int64>
	{
		//-----------------------------------------------------------------
		//-----------------------------------------------------------------
		public override Int64 ConverToBase (Int64 unitValue)
		{
			// Math.Round rounds midpoints to even by default, so a quotient of 2.5 becomes 2 and
			// 3.5 becomes 4.
			return ((Int64)Math.Round (unitValue / BaseUnitRatio));
		}
		//-----------------------------------------------------------------
		//-----------------------------------------------------------------
		public override Int64 ConvertToUnit (Int64 baseValue)
		{
			return ((Int64)Math.Round (baseValue * BaseUnitRatio));
		}
	}
}
