namespace WelmeLio.Core.Measurement.Distance;

using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.Measurement.Distance.Interface;
using WelmeLio.Core.Measurement.Distance.Units.Imperial;
using WelmeLio.Core.Measurement.Distance.Units.Machine;
using WelmeLio.Core.Measurement.Distance.Units.Metric;

/// <summary>
/// Helper functions that do not require a generic type.
/// </summary>
/// <remarks>
/// These help with conversion between length of different units.
/// </remarks>
public static class LengthHelper
{
	/// <summary>
	/// An entry in the unit dictionary.
	/// </summary>
	private class UnitEntry
	{
		/// <summary>
		/// A factory is stored rather than a unit, so each lookup yields a new unit instance.
		/// </summary>
		public readonly Func<IDistanceUnit> MakeUnit;

		public UnitEntry(Func<IDistanceUnit> makeUnit)
		{
			MakeUnit = makeUnit;
		}
	}

	/// <summary>
	/// A dictionary that contains one unit of each supported type.
	/// </summary>
	private static Dictionary<string, UnitEntry> _dictUnitMap;

	/// <summary>
	/// Tolerance to compare 2 lengths
	/// </summary>
	/// <remarks>
	/// The difference between the 2 lengths has to be smaller than this tolerance for the lengths
	/// to get considered similar.
	/// </remarks>
	public const double TOLERANCE = 0.0000001;

	/// <summary>
	/// Converts from a single value and a unit to a length.
	/// </summary>
	/// <param name="dblAmount">The numeric value of the length.</param>
	/// <param name="distanceUnit">The unit of the length.</param>
	/// <returns>An length from the given value and length.</returns>
	public static ILength FromUnits(double dblAmount, IDistanceUnit distanceUnit)
	{
		// distanceUnit must not be null, because the length is built by calling it.
		return distanceUnit.MakeLength(dblAmount);
	}

	/// <summary>
	/// Converts from a single value and a unit to a length.
	/// </summary>
	/// <param name="dblAmount">The numeric value of the length.</param>
	/// <param name="strUnit">The unit of the length as a short string.</param>
	/// <returns>An length from the given value and length.</returns>
	public static ILength FromUnits(double dblAmount, string strUnit)
	{
		// An unknown or empty code gives a null unit, and the method then returns null instead of
		// throwing.
		IDistanceUnit unit = CreateUnit(strUnit);
		if (unit != null)
		{
			return unit.MakeLength(dblAmount);
		}
		return null;
	}

	/// <summary>
	/// Converts a length from one unit to another.
	/// </summary>
	/// <param name="length">The length that should be converted.</param>
	/// <param name="distanceUnit">The unit to convert to.</param>
	/// <returns>The converted length. Null if the length was null.</returns>
	public static ILength Convert(ILength length, IDistanceUnit distanceUnit)
	{
		if (length == null)
		{
			return null;
		}

		// Converts from the length's own unit, and the target unit builds the new length.
		double dblValue = Convert(length.Value, length.Unit, distanceUnit);
		return distanceUnit.MakeLength(dblValue);
	}

	/// <summary>
	/// Converts a length from one unit to another.
	/// </summary>
	/// <param name="length">The length that should be converted.</param>
	/// <param name="strUnit">The unit to convert to as a short string.</param>
	/// <returns>The converted length. Null if one of the arguments was null.</returns>
	public static ILength Convert(ILength length, string strUnit)
	{
		if (length == null)
		{
			return null;
		}

		// An unknown target code yields null, just like a null length does.
		IDistanceUnit unit = CreateUnit(strUnit);
		if (unit != null)
		{
			double dblValue = Convert(length.Value, length.Unit, unit);
			return unit.MakeLength(dblValue);
		}

		return null;

	}
	/// <summary>
	/// Converts a value from one unit to another.
	/// </summary>
	/// <param name="dblAmount">The amount to convert</param>
	/// <param name="strOldUnits">The old unit to convert from as a short string.</param>
	/// <param name="strNewUnits">The new unit to convert to as a short string.</param>
	/// <returns>The converted length. Null if one of the arguments was null.</returns>
	public static ILength Convert(double dblAmount, string strOldUnits, string strNewUnits)
	{
		// The length is built before the codes are compared. An unknown old code therefore yields
		// null even when both codes match.
		ILength lnthConverted = FromUnits(dblAmount, strOldUnits);

		// This is an ordinal, case-sensitive comparison. "CM" and "cm" skip this shortcut but
		// still convert with a factor of 1, because both map to the same type.
		if (strOldUnits == strNewUnits)
		{
			return lnthConverted;
		}

		return Convert(lnthConverted, strNewUnits);
	}

	/// <summary>
	/// Map of the unit strings to keys in the unit map.
	/// </summary>
	///	<remarks>
	/// Initialized lazily to avoid circular reference.
	/// </remarks>
	private static Dictionary<string, UnitEntry> UnitMap
	{
		get
		{
			// Keys match without regard to case, so "CM" and "Cm" both find the centimeter entry.
			if (_dictUnitMap == null)
			{
				// avoid circular reference
				_dictUnitMap = new Dictionary<string, UnitEntry>(StringComparer.InvariantCultureIgnoreCase)
				{
						{ "in", new UnitEntry(()=> { return new Inch(); }) },
						{ "ft", new UnitEntry(()=> { return new Foot(); }) },
						{ "yd", new UnitEntry(()=> { return new Yard(); }) },
						{ "ml", new UnitEntry(()=> { return new Mile(); }) },
						{ "mm", new UnitEntry(()=> { return new Millimeter(); }) },
						{ "cm", new UnitEntry(()=> { return new Centimeter(); }) },
						{ "m", new UnitEntry(()=> { return new Meter(); }) },
						{ "km", new UnitEntry(()=> { return new Kilometer(); }) },
						{ "px", new UnitEntry(()=> { return new Pixel(); }) },
					};
			}
			return _dictUnitMap;
		}
	}

	/// <summary>
	/// Creates a unit from its string.
	/// </summary>
	/// <param name="strUnit">Unit string, there are currently experimental units</param>
	/// <returns>The unit in the chosen case.</returns>
	public static IDistanceUnit CreateUnit(string strUnit)
	{
		// This check is needed because Dictionary.TryGetValue throws on a null key. Empty text
		// also maps to null.
		if (string.IsNullOrEmpty(strUnit))
		{
			return null;
		}

		UnitEntry unit;
		if (UnitMap.TryGetValue(strUnit, out unit))
		{
			// Calls the factory, so every call returns a new unit object.
			return unit.MakeUnit();
		}
		return null;
	}

	/// <summary>
	/// Get a caapital version of a unit symbol.
	/// </summary>
	/// <param name="strUnit">The symbol to clean up.</param>
	/// <returns>The clean symbol.</returns>
	public static string CleanUnit(string strUnit)
	{
		IDistanceUnit unit = LengthHelper.CreateUnit(strUnit);
		if (unit != null)
		{
			// Returns the unit's own Symbol, whose case may differ from the input. Unknown codes
			// give String.Empty, not null.
			return unit.Symbol;
		}
		return String.Empty;
	}

	/// <summary>
	/// Checks wether 2 lengths have the same unit and value. :)
	/// </summary>
	/// <param name="x">First length to compare.</param>
	/// <param name="y">Second length to compare.</param>
	/// <returns>True if the lengths are the similar.</returns>
	public static bool EqualsUnit(this ILength x, ILength y)
	{
		if (x == null)
		{
			return y == null;
		}

		if (y == null)
		{
			return false;
		}

		// Units are compared by their type, and no value is converted. The two lengths must
		// therefore have units of the same type to match.
		return (x.Unit?.GetType() == y.Unit?.GetType()) && (Math.Abs(x.Value - y.Value) < TOLERANCE);
	}

	/// <summary>
	/// Compares 2 length objects.
	/// </summary>
	/// <param name="x">First length to compare.</param>
	/// <param name="y">Second length to compare.</param>
	/// <returns>
	/// -1 if the first length is smaller.
	/// 0 if they are the same.
	/// 1 if the first length is larger. 
	/// </returns>
	public static int Compare(this ILength x, ILength y)
	{
		if (x == null)
		{
			// Null sorts before any length, and two nulls are equal. Because this is an extension
			// method, a null x arrives here instead of throwing.
			if (y != null)
				return -1;
			return 0;
		}

		if (y == null)
		{
			return 1;
		}

		// y is brought into x's unit, so TOLERANCE is absolute in that unit: 1e-7 km is far longer
		// than 1e-7 mm.
		double dblDelta = x.Value - Convert(y.Value, y.Unit, x.Unit);
		if (Math.Abs(dblDelta) < TOLERANCE)
		{
			return 0;
		}

		if (dblDelta < 0)
		{
			return -1;
		}

		return 1;
	}

	/// <summary>
	/// Returns the conversion faactor from one unit to another.
	/// </summary>
	/// <typeparam name="TFrom">Convert from this type.</typeparam>
	/// <typeparam name="TTo">Convert to this type.</typeparam>
	/// <param name="tFrom">Convert from this unit.</param>
	/// <param name="tTo">Convert to this unit.</param>
	/// <returns>The factor to multiply a value in the first unit with.</returns>
	public static double ConversionFactor<TFrom, TTo>(TFrom tFrom, TTo tTo)
		where TFrom : IDistanceUnit
		where TTo : IDistanceUnit
	{
		// If these are the same type, no conversion is needed.
		if (tFrom.GetType() == tTo.GetType())
		{
			// Returning 1 directly avoids the rounding a factor ratio could add when both sides
			// are the same unit type.
			return 1.0;
		}

		// Within one schema the SchemaFactor ratio is used, and across schemas BaseFactor links
		// the units. For example, SchemaFactor 1 to 100 gives a factor of 100, so 2 becomes 200.
		if (tFrom.Schema == tTo.Schema)
		{
			return tTo.SchemaFactor / tFrom.SchemaFactor;
		}

		return tTo.BaseFactor / tFrom.BaseFactor;
	}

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
		where TFrom : IDistanceUnit
		where TTo : IDistanceUnit
	{
		double dblFactor = ConversionFactor(tFrom, tTo);
		return dblValue * dblFactor;
	}
}
