using WelmeLio.Core.Collections.Interfaces;

namespace LicenceTool.Engine.Model;

/// <summary>
/// Base of every record shown in the licence tree; the tree orders and finds nodes by Name.
/// </summary>
public abstract class LicenseItemEntity : INamedItem
{
    public string Name { get; set; }
}
