using System.Collections.Generic;

namespace LicenceTool.Engine.Model;

/// <summary>
/// One machine and the products found on it (or stored for it).
/// </summary>
public class MachineRefEntity : LicenseItemEntity
{
    public string MachineID { get; set; }

    public List<ProductRefEntity> Products { get; } = new List<ProductRefEntity>();
}
