namespace WelmeLio.Core.Measurement.Distance;

using System;
using System.Globalization;
using System.Linq;
using System.Text;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.Measurement.Distance.Interface;

/// <summary>
/// A lenght object that stores the unit of this distance.
/// </summary>
/// <typeparam name="T">The unit of this length.</typeparam>
/// <remarks>
/// Since a distance object by definition stays in one unit, you can store the unit once instead of 
/// keeping the unit with every object.
/// Even though internally one base value is kept, the class is constructed with a length unit that
/// is used for conversion.
/// </remarks>
public class Length<T> : ILength, ICloneable 
	where T : IDistanceUnit, new()
{
	private readonly T _tUnit;
	private readonly double _dblValue;

	internal Length(T tUnit, double dblValue)
	{
		// Used by the static helpers and by Clone to pass in a unit instance they already hold.
		_tUnit = tUnit;
		_dblValue = dblValue;
	}

	public Length()
	{
		// The value keeps its default, so this is zero in unit T.
		_tUnit = new T();
	}

	public Length(double dblValue)
	{
		_tUnit = new T();
		// The value is read as already being in unit T.
		_dblValue = dblValue;
	}

	public double Value 
	{ 
		get { return _dblValue; } 
	}

	public IDistanceUnit Unit 
	{
		get { return _tUnit; }
	}

	/// <summary>
	/// Clone a distance.
	/// </summary>
	/// <returns>A copy of this distance.</returns>
	public object Clone()
	{
		// The copy shares the same unit instance. Both fields are readonly, so the copy and the
		// original cannot drift apart.
		return new Length<T>(_tUnit, _dblValue);
	}

	public override string ToString()
	{
		// This depends on the current culture and puts no space before the symbol.
		return _dblValue.ToString(CultureInfo.CurrentCulture) + _tUnit.Symbol;
	}

	public override bool Equals(object obj)
	{
		// A null obj reaches Compare, which ranks null below any length, so Equals(null) is false.
		return (this == (obj as ILength));
	}

	public override int GetHashCode()
	{
		// Equal lengths can differ in unit and by up to LengthHelper.TOLERANCE, so neither value
		// nor unit can go into the hash.
		return 0;
	}

	/// <summary>
	/// Converts from a different length to the unit of this length.
	/// </summary>
	/// <param name="s">The value to convert.</param>
	/// <returns>The value converted to this unit.</returns>
	public static Length<T> FromLength(ILength s)
	{
		T type = new T();
		// Converts into a new T. If the unit type is the same, the factor is 1 and the value
		// passes through.
		double dblValue = LengthHelper.Convert(s.Value, s.Unit, type);
		return new Length<T>(type, dblValue);
	}

	/// <summary>
	/// Adds a distance to another distance. The result will be converted to the unit of the
	/// first argument.
	/// </summary>
	/// <param name="x">The distance to add to.</param>
	/// <param name="y">The distance to add.</param>
	/// <returns>The added distance with the unit of the first argument.</returns>
	public static Length<T> Add(ILength x, ILength y)
	{
		T type = new T();
		// Both operands are brought into T before summing. For example, if y's unit converts to T
		// with a factor of 0.01, x = 1 and y = 50 give 1 + 0.5 = 1.5.
		double dblValue = LengthHelper.Convert(x.Value, x.Unit, type)
			+ LengthHelper.Convert(y.Value, y.Unit, type);
		return new Length<T>(type, dblValue);
	}

	/// <summary>
	/// Adds a base unit length to another length. The result will be converted to the unit of the
	/// first argument.
	/// </summary>
	/// <param name="x">The length to add to.</param>
	/// <param name="y">The length to add.</param>
	/// <returns>The added length with the unit of the first argument.</returns>
	public static Length<T> Add(ILength x, double y)
	{
		T type = new T();
		// y is added unchanged, so it must already be in unit T.
		double dblValue = LengthHelper.Convert(x.Value, x.Unit, type) + y;
		return new Length<T>(type, dblValue);
	}

	/// <summary>
	/// Subtracts a length from another length. The result will be converted to the unit of the
	/// first argument.
	/// </summary>
	/// <param name="x">The length to subtract from.</param>
	/// <param name="y">The lenght to subtract.</param>
	/// <returns>The resulting distance with the unit of the first argument.</returns>
	public static Length<T> Sudtract(ILength x, ILength y)
	{
		T type = new T();
		// Both sides are converted to T first, so the difference is in T.
		double dblValue = LengthHelper.Convert(x.Value, x.Unit, type)
			- LengthHelper.Convert(y.Value, y.Unit, type);
		return new Length<T>(type, dblValue);
	}

	/// <summary>
	/// Adds two length objects.
	/// </summary>
	/// <param name="x">The length to add to, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to add.</param>
	/// <returns>The added lnegth with the unit of the first object.</returns>
	public static Length<T> operator +(Length<T> x, ILength y)
	{
		return Length<T>.Add(x, y);
	}

	/// <summary>
	/// Adds a base unit length to a length object.
	/// </summary>
	/// <param name="x">The length to add to, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to add in the basic unit.</param>
	/// <returns>The added lnegth with the unit of the first object.</returns>
	public static Length<T> operator +(Length<T> x, double y)
	{
		return Length<T>.Add(x, y);
	}

	/// <summary>
	/// Adds a base unit length to a length object.
	/// </summary>
	/// <param name="x">The length to add to, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to add in the basic unit.</param>
	/// <returns>The added lnegth with the unit of the first object.</returns>
	public static Length<T> operator +(Length<T> x, int y)
	{
		// The int widens to double and is read in unit T.
		return Length<T>.Add(x, y);
	}

	/// <summary>
	/// Converts a base unit lenght to this length.
	/// </summary>
	/// <param name="s">The distance to convert.</param>
	/// <returns>The distance converted to this distance.</returns>
	/// <remarks>
	/// This operation uses the connected base distance.
	/// </remarks>
	public static implicit operator Length<T>(double s)
	{
		// A bare number becomes a length in T with no conversion.
		return new Length<T>(s);
	}

	/// <summary>
	/// Converts a base unit lenght to this length.
	/// </summary>
	/// <param name="s">The distance to convert.</param>
	/// <returns>The distance converted to this distance.</returns>
	/// <remarks>
	/// This operation uses the connected base distance.
	/// </remarks>
	public static implicit operator Length<T>(int s)
	{
		return new Length<T>(s);
	}

	/// <summary>
	/// Checks wether a length and a length object are the same.
	/// </summary>
	/// <param name="x">The length to check, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to check.</param>
	/// <returns><c>true</c> if the two length objects are the same.</returns>
	public static bool operator ==(Length<T> x, ILength y)
	{
		// Compare converts y into x's unit and treats any difference below LengthHelper.TOLERANCE
		// as equal. Every comparison operator here shares that rule.
		return x.Compare(y) == 0;
	}

	/// <summary>
	/// Checks wether a length and a  length object are not the same.
	/// </summary>
	/// <param name="x">The length to check, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to check.</param>
	/// <returns><c>true</c> if the two length objects are not the same.</returns>
	public static bool operator !=(Length<T> x, ILength y)
	{
		// A null y gives true, because Compare ranks null below any length.
		return x.Compare(y) != 0;
	}

	/// <summary>
	/// Checks wether the first length is larger than the second length.
	/// </summary>
	/// <param name="x">The lenght to check, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to check.</param>
	/// <returns><c>true</c> if the first length is larger than the second length.</returns>
	public static bool operator >(Length<T> x, ILength y)
	{
		// Unlike Temperature, ordering here also respects TOLERANCE. A difference smaller than it
		// makes both > and < false.
		return x.Compare(y) > 0;
	}


	/// <summary>
	/// Checks wether the first length is smaller than the second length.
	/// </summary>
	/// <param name="x">The lenght to check, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to check.</param>
	/// <returns><c>true</c> if the first length is smaller than the second length.</returns>
	public static bool operator <(Length<T> x, ILength y)
	{
		return x.Compare(y) < 0;
	}

	/// <summary>
	/// Checks wether the first length is smaller or equal than the second length.
	/// </summary>
	/// <param name="x">The lenght to check, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to check.</param>
	/// <returns><c>true</c> if the first length is smaller or egual than the second length.</returns>
	public static bool operator <=(Length<T> x, ILength y)
	{
		return x.Compare(y) <= 0;
	}

	/// <summary>
	/// Checks wether the first length is larger or euqal than the second length.
	/// </summary>
	/// <param name="x">The lenght to check, the result will be converted to the unit of this length.</param>
	/// <param name="y">The length to check.</param>
	/// <returns><c>true</c> if the first length is larger or equal than the second length.</returns>
	public static bool operator >=(Length<T> x, ILength y)
	{
		return x.Compare(y) >= 0;
	}
}
