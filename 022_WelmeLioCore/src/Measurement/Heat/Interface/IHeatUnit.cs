namespace WelmeLio.Core.Measurement.Heat.Interface;

/// <summary>
/// Describes a heat unit
/// </summary>
public interface IHeatUnit
{
	/// <summary>
	/// Defines how to convert Kelvin to this unit such that
	///    [TemperatureInUnit] = [TemperatureInKelvin] - [Offset]
	/// </summary>
	double Offset { get; }

	/// <summary>
	/// Defines how to convert another unit in the same schema to this unit such 
	/// that
	///     [AmountInThisUnit] = [AmountInOtherUnit] * [Factor]
	/// or
	///     [AmountInOtherUnit] = [AmountInThisUnit] / [Factor]
	///     
	/// This allows this type to be agnostic of what the base unit of a schema
	/// is (e.g. both fahrenheit or celasius)
	/// </summary>
	double Factor { get; }

	/// <summary>
	/// User displayable name of the unit
	/// </summary>
	string Name { get; }

	/// <summary>
	/// Unit symbol (e.g. "k")
	/// </summary>
	string Symbol { get; }

	/// <summary>
	/// Produces a Temperature instance for the given amount in this unit
	/// </summary>
	ITemperature MakeTemperature(double dblValue);
}
