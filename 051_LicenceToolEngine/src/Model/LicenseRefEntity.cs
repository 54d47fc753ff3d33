using System;

namespace LicenceTool.Engine.Model;

/// <summary>
/// A licence file of a product.
/// </summary>
public class LicenseRefEntity : LicenseItemEntity
{
    public Guid LicenseID { get; set; }
    public string Path { get; set; }
}
