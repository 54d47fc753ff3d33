namespace WelmeLio.Core.Measurement.Distance.Interface;

/// <summary>
/// Describes a distance unit
/// </summary>
public interface IDistanceUnit
{
    /// <summary>
    /// Defines whether the unit is used as part of a stystem running on
    /// imperial units (e.g. US) or a metric system (e.g. most of Europe)
    /// </summary>
    Schema Schema { get; }

    /// <summary>
    /// Defines how to convert Meters to this unit such that
    ///    [AmountInUnit] = [AmountInMeters] * [BaseFactor]
    /// </summary>
    double BaseFactor { get; }

    /// <summary>
    /// Defines how to convert another unit in the same schema to this unit such 
    /// that
    ///     [AmountInThisUnit] = [AmountInOtherUnit] * [SchemaFactor]
    /// or
    ///     [AmountInOtherUnit] = [AmountInThisUnit] / [SchemaFactor]
    ///     
    /// This allows this type to be agnostic of what the base unit of a schema
    /// is (e.g. to both yard and mile have meter or foot as the base unit)
    /// </summary>
    double SchemaFactor { get; }

    /// <summary>
    /// User displayable name of the unit
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Unit symbol (e.g. "m")
    /// </summary>
    string Symbol { get; }

    /// <summary>
    /// Produces a length instance for the given amount in this unit
    /// </summary>
    ILength MakeLength(double dblValue);
}

/// <summary>
/// Defines whether the unit is used as part of a stystem running on
/// imperial units (e.g. US) or a metric system (e.g. most of Europe)
/// </summary>
public enum Schema
{
    /// <summary>
    /// The schema decides which conversion a unit uses: SchemaFactor between units of one schema
    /// and BaseFactor through meters across schemas.
    /// </summary>
    Imperial,
    Metric,
}
