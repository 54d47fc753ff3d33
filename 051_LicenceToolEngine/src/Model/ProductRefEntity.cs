using System.Collections.Generic;

namespace LicenceTool.Engine.Model;

/// <summary>
/// One product of a machine, with the folders of its install, licences and execution tokens.
/// </summary>
public class ProductRefEntity : LicenseItemEntity
{
    public string Code { get; set; }
    public string Version { get; set; }
    public string InstallPath { get; set; }
    public string LicensePath { get; set; }
    public string TokenPath { get; set; }

    public List<LicenseRefEntity> Licenses { get; } = new List<LicenseRefEntity>();
    public List<TokenRefEntity> Tokens { get; } = new List<TokenRefEntity>();
}
