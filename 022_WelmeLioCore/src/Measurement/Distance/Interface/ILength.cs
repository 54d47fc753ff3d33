using System;

namespace WelmeLio.Core.Measurement.Distance.Interface;

/// <summary>
/// General Length Datastructure
/// </summary>
public interface ILength : ICloneable
{
    /// <summary>
    /// Length Amount in Relative to Unit
    /// </summary>
    double Value { get; }
    
    /// <summary>
    /// Length Unit Used to Measure Length
    /// </summary>
    IDistanceUnit Unit { get; }
}
