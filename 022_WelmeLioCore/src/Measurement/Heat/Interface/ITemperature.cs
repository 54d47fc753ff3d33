namespace WelmeLio.Core.Measurement.Heat.Interface;

/// <summary>
/// General Temperature Datastructure
/// </summary>
public interface ITemperature
{
    /// <summary>
    /// Temperature Amount in Relative to Unit
    /// </summary>
    double Value { get; }
    
    /// <summary>
    /// Temperature Unit Used to Measure Temperature
    /// </summary>
    IHeatUnit Unit { get; }
}
