namespace WelmeLio.Core.Measurement.Heat;

using System;
using System.Globalization;
using System.Linq;
using System.Text;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.Measurement.Heat.Interface;

/// <summary>
/// A temperature stored as a value in the unit T. The unit is fixed by the type, so every result
/// from the static helpers comes back in T.
/// </summary>
public class Temperature<T> : ITemperature
	where T : IHeatUnit, new()
{
	private readonly T _tUnit;
	private readonly double _dblValue;

	internal Temperature(T tUnit, double dblValue)
	{
		// Lets the static helpers pass in the unit instance they already created for the
		// conversion.
		_tUnit = tUnit;
		_dblValue = dblValue;
	}

	public Temperature()
	{
		// The value keeps its default of 0, so this is zero in unit T.
		_tUnit = new T();
	}

	public Temperature(double dblValue)
	{
		_tUnit = new T();
		// The value is taken as already being in unit T, and nothing is converted.
		_dblValue = dblValue;
	}

	public double Value
	{
		get { return _dblValue; }
	}

	public IHeatUnit Unit
	{
		get { return _tUnit; }
	}

	public override string ToString()
	{
		// This depends on the current culture and puts no space before the symbol, so the text is
		// for display, not for parsing back.
		return _dblValue.ToString(CultureInfo.CurrentCulture) + _tUnit.Symbol;
	}

	public override bool Equals(object obj)
	{
		// A null argument is turned away here, before the cast below.
		if (obj == null)
		{
			return false;
		}

		// Goes through operator ==, so equality converts into this unit and then applies
		// TOLERANCE.
		ITemperature other = obj as ITemperature;
		if (other == null)
		{
			return false;
		}

		return (this == other);
	}

	public override int GetHashCode()
	{
		// Equal temperatures can differ in unit and by up to TOLERANCE, so neither value nor unit
		// can go into the hash.
		return 0;
	}

	/// <summary>
	/// Tolerance to compare 2 temperatures
	/// </summary>
	/// <remarks>
	/// The difference between the 2 temperatures has to be smaller than this tolerance for the temperatures
	/// to get considered similar.
	/// </remarks>
	public const double TOLERANCE = 0.0000001;

	/// <summary>
	/// Converts from a different temperature unit to the unit of this temperature.
	/// </summary>
	/// <param name="s">The value to convert.</param>
	/// <returns>The value converted to this unit.</returns>
	public static Temperature<T> FromTemperature(ITemperature s)
	{
		T type = new T();
		// Converts into a new instance of T. If s already has unit type T, the value passes
		// through unchanged.
		double dblValue = TemperatureHelper.Convert(s.Value, s.Unit, type);

		return new Temperature<T>(type, dblValue);
	}

	/// <summary>
	/// Adds a temperature to another temperature. The result will be converted to the unit of the
	/// first argument.
	/// </summary>
	/// <param name="x">The temperature to add to.</param>
	/// <param name="y">The temperature to add.</param>
	/// <returns>The added temperature with the unit of the first argument.</returns>
	public static Temperature<T> Add(ITemperature x, ITemperature y)
	{
		T type = new T();
		// Both operands are converted to T before they are summed, so the result is in T whatever
		// units x and y had.
		double dblValue = TemperatureHelper.Convert(x.Value, x.Unit, type)
			+ TemperatureHelper.Convert(y.Value, y.Unit, type);
		return new Temperature<T>(type, dblValue);
	}

	/// <summary>
	/// Adds a base unit temperature to another temperature. The result will be converted to the unit of the
	/// first argument.
	/// </summary>
	/// <param name="x">The temperature to add to.</param>
	/// <param name="y">The temperature to add.</param>
	/// <returns>The added temperature with the unit of the first argument.</returns>
	public static Temperature<T> Add(ITemperature x, double y)
	{
		T type = new T();
		// y is added unchanged, so it must already be in unit T.
		double dblValue = TemperatureHelper.Convert(x.Value, x.Unit, type) + y;
		return new Temperature<T>(type, dblValue);
	}

	/// <summary>
	/// Subtracts a temperature from another temperature. The result will be converted to the unit of the
	/// first argument.
	/// </summary>
	/// <param name="x">The temperature to subtract from.</param>
	/// <param name="y">The temperature to subtract.</param>
	/// <returns>The resulting temperature with the unit of the first argument.</returns>
	public static Temperature<T> Sudtract(ITemperature x, ITemperature y)
	{
		T type = new T();
		// As in Add, both sides are brought into T before subtracting.
		double dblValue = TemperatureHelper.Convert(x.Value, x.Unit, type)
			- TemperatureHelper.Convert(y.Value, y.Unit, type);
		return new Temperature<T>(type, dblValue);
	}

	/// <summary>
	/// Adds two temperature objects.
	/// </summary>
	/// <param name="x">The temperature to add to, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to add.</param>
	/// <returns>The added temperature with the unit of the first object.</returns>
	public static Temperature<T> operator +(Temperature<T> x, ITemperature y)
	{
		return Temperature<T>.Add(x, y);
	}

	/// <summary>
	/// Adds a base unit temperature to a temperature object.
	/// </summary>
	/// <param name="x">The temperature to add to, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to add in the basic unit.</param>
	/// <returns>The added temperature with the unit of the first object.</returns>
	public static Temperature<T> operator +(Temperature<T> x, double y)
	{
		return Temperature<T>.Add(x, y);
	}

	/// <summary>
	/// Adds a base unit temperature to a temperature object.
	/// </summary>
	/// <param name="x">The temperature to add to, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to add in the basic unit.</param>
	/// <returns>The added temperature with the unit of the first object.</returns>
	public static Temperature<T> operator +(Temperature<T> x, int y)
	{
		// The int widens to double and is read as a value in T.
		return Temperature<T>.Add(x, y);
	}

	/// <summary>
	/// Converts a base unit temperature to this temperature.
	/// </summary>
	/// <param name="s">The temperature to convert.</param>
	/// <returns>The temperature converted to this temperature.</returns>
	/// <remarks>
	/// This operation uses the connected base temperature.
	/// </remarks>
	public static implicit operator Temperature<T>(double s)
	{
		// Lets a bare number stand wherever a Temperature<T> is expected, read as a value in T
		// with no conversion.
		return new Temperature<T>(s);
	}

	/// <summary>
	/// Converts a base unit temperature to this temperature.
	/// </summary>
	/// <param name="s">The temperature to convert.</param>
	/// <returns>The temperature converted to this temperature.</returns>
	/// <remarks>
	/// This operation uses the connected base temperature.
	/// </remarks>
	public static implicit operator Temperature<T>(int s)
	{
		return new Temperature<T>(s);
	}

	/// <summary>
	/// Checks wether two temperature objects are the same.
	/// </summary>
	/// <param name="x">The temperature to check, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to check.</param>
	/// <returns><c>true</c> if the two temperature objects are the same.</returns>
	public static bool operator ==(Temperature<T> x, ITemperature y)
	{
		if ((object)x == null || y == null)
		{
			return (object)x == null && y == null;
		}

		// y is converted into x's unit before the two are compared.
		double dblConverted = TemperatureHelper.Convert(y.Value, y.Unit, x.Unit);

		// Values closer than TOLERANCE count as equal. For example, 20.00000005 and 20.0 in the
		// same unit are equal.
		return Math.Abs(x._dblValue - dblConverted) < TOLERANCE;
	}

	/// <summary>
	/// Checks wether two temperature objects are not the same.
	/// </summary>
	/// <param name="x">The temperature to check, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to check.</param>
	/// <returns><c>true</c> if the two temperature objects are not the same.</returns>
	public static bool operator !=(Temperature<T> x, ITemperature y)
	{
		if ((object)x == null || y == null)
		{
			return !((object)x == null && y == null);
		}

		double dblConverted = TemperatureHelper.Convert(y.Value, y.Unit, x.Unit);
		return Math.Abs(x._dblValue - dblConverted) > TOLERANCE;
	}

	/// <summary>
	/// Checks wether first temperature is larger than the second temperature.
	/// </summary>
	/// <param name="x">The temperature to check, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to check.</param>
	/// <returns><c>true</c> if first temperature is larger than the second temperature.</returns>
	public static bool operator >(Temperature<T> x, ITemperature y)
	{
		double dblConverted = TemperatureHelper.Convert(y.Value, y.Unit, x.Unit);
		// Ordering compares exactly, without TOLERANCE. Two values that == treats as equal can
		// still differ under > and <.
		return x._dblValue > dblConverted;
	}

	/// <summary>
	/// Checks wether first temperature is smaller than the second temperature.
	/// </summary>
	/// <param name="x">The temperature to check, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to check.</param>
	/// <returns><c>true</c> if first temperature is smaller than the second temperature.</returns>
	public static bool operator <(Temperature<T> x, ITemperature y)
	{
		double dblConverted = TemperatureHelper.Convert(y.Value, y.Unit, x.Unit);
		return x._dblValue < dblConverted;
	}

	/// <summary>
	/// Checks wether first temperature is smaller or equal than the second temperature.
	/// </summary>
	/// <param name="x">The temperature to check, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to check.</param>
	/// <returns><c>true</c> if first temperature is smaller or egual than the second temperature.</returns>
	public static bool operator <=(Temperature<T> x, ITemperature y)
	{
		double dblConverted = TemperatureHelper.Convert(y.Value, y.Unit, x.Unit);
		// This is also exact: <= holds only when x is not larger at all, not merely within
		// TOLERANCE.
		return x._dblValue <= dblConverted;
	}

	/// <summary>
	/// Checks wether first temperature is larger or euqal than the second temperature.
	/// </summary>
	/// <param name="x">The temperature to check, the result will be converted to the unit of this temperature.</param>
	/// <param name="y">The temperature to check.</param>
	/// <returns><c>true</c> if first temperature is larger or equal than the second temperature.</returns>
	public static bool operator >=(Temperature<T> x, ITemperature y)
	{
		double dblConverted = TemperatureHelper.Convert(y.Value, y.Unit, x.Unit);
		return x._dblValue >= dblConverted;
	}
}
