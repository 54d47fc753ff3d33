namespace WelmeLio.Core.Measurement.Heat;

using System;
using System.Linq;
using WelmeLio.Core.Measurement.Heat.Interface;

/// <summary>
/// Helper functions that do not require a generic type.
/// </summary>
public static class TemperatureHelper
{
	/// <summary>
	/// Converts one value from one unit to another unit.
	/// </summary>
	/// <typeparam name="TFrom">The unit to convert from.</typeparam>
	/// <typeparam name="TTo">The unit to convert to.</typeparam>
	/// <param name="dblValue">The value to convert.</param>
	/// <param name="tFrom">The unit to convert from.</param>
	/// <param name="tTo">The unit to convert to.</param>
	/// <returns>The converted value.</returns>
	public static double Convert<TFrom, TTo>(double dblValue, TFrom tFrom, TTo tTo)
		where TFrom : IHeatUnit
		where TTo : IHeatUnit
	{
		// When both units have the same type, the value is returned untouched, so the division and
		// multiplication below add no rounding.
		if (tFrom.GetType() == tTo.GetType())
		{
			return dblValue;
		}

		// The source offset is removed before scaling. For example, going from Offset 32, Factor
		// 1.8 to Offset 0, Factor 1 gives (212 − 32) × (1 / 1.8) + 0 = 100.
		double dblCommon = dblValue - tFrom.Offset;

		double factor = tTo.Factor / tFrom.Factor;

		return dblCommon * factor + tTo.Offset;
	}
}
