namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Shared Interface between IResult and IRule - a basic representation of the class in a format which will fit into listview and similar
/// </summary>
public interface INamedItem
{
    /// <summary>
    /// Item Name
    /// </summary>
    string? Name { get; }
}
