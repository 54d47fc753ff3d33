namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to allow model to support IdenifiableCollections
/// </summary>
/// <typeparam name="TID"></typeparam>
public interface IIdenifiable<TID>
{
    /// <summary>
    /// Identifier Value
    /// </summary>
    TID ID { get; }
}
