using System;

namespace LicenceTool.Engine.Model;

/// <summary>
/// An execution token file of a product.
/// </summary>
public class TokenRefEntity : LicenseItemEntity
{
    public Guid TokenID { get; set; }
    public string Path { get; set; }
}
